// Stand-in for Rg.Plugins.Popup's popup navigation (PopupNavigation.Instance, Popup.SendBackPressed),
// which NuGet does not serve here. Popups live on their own stack, apart from the page navigation
// stacks: a push shows the popup (Appearing), a pop or remove hides it (Disappearing, where the
// app's popups hand back their result), and the back key goes to the top popup first.
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        /// <summary>Bottom first: the last one is the popup on top.</summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupStackNavigation();

        private sealed class PopupStackNavigation : IPopupNavigation
        {
            private readonly List<PopupPage> _stack = new List<PopupPage>();

            public IReadOnlyList<PopupPage> PopupStack => _stack.ToList();

            public Task PushAsync(PopupPage page, bool animate = true)
            {
                if (_stack.Contains(page))
                {
                    throw new InvalidOperationException("The page has already been pushed.");
                }
                _stack.Add(page);
                // Parented to the application, so the popup sees the app's resources as pages do.
                page.Parent ??= Application.Current;
                page.SendAppearing();
                return Task.CompletedTask;
            }

            /// <summary>With no popup shown there is nothing to hide, and nothing happens.</summary>
            public Task PopAsync(bool animate = true)
            {
                return _stack.Count == 0 ? Task.CompletedTask : RemovePageAsync(_stack[_stack.Count - 1], animate);
            }

            /// <summary>A page no longer shown (already popped) is left as it is.</summary>
            public Task RemovePageAsync(PopupPage page, bool animate = true)
            {
                if (!_stack.Remove(page))
                {
                    return Task.CompletedTask;
                }
                page.SendDisappearing();
                if (page.Parent == Application.Current)
                {
                    page.Parent = null;
                }
                return Task.CompletedTask;
            }
        }
    }
}

namespace Rg.Plugins.Popup
{
    public static class Popup
    {
        /// <summary>
        /// The back key: with a popup shown, it goes to the top popup, which is removed unless it
        /// says it handled the key (its own handler may already have closed it). With none, the
        /// fallback (the page navigation's back) runs. Returns whether a popup took the key.
        /// </summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var stack = PopupNavigation.Instance.PopupStack;
            if (stack.Count == 0)
            {
                backPressedHandler?.Invoke();
                return false;
            }

            var top = stack[stack.Count - 1];
            if (!top.SendBackButtonPressed() && PopupNavigation.Instance.PopupStack.Contains(top))
            {
                PopupNavigation.Instance.RemovePageAsync(top);
            }
            return true;
        }
    }
}
