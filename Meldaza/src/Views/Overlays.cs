using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Meldaza.Resx;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Meldaza
{
    /// <summary>
    /// A short message over the screen (success, notification or error, with its icon); it takes
    /// itself away after the given time.
    /// </summary>
    public class ToastPopupPage : PopupPage
    {
        public ToastPopupPage(string message, ToastType type, string iconGlyph, int durationMilliseconds)
        {
            Type = type;
            CloseWhenBackgroundIsClicked = true;
            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Start,
                Children =
                {
                    new Label { Text = iconGlyph, Style = Application.Current?.Resources.TryGetValue("FontIcon", out var style) == true ? (Style)style : null },
                    new Label { Text = message }
                }
            };
            // Returning false makes the timer fire once.
            Device.StartTimer(System.TimeSpan.FromMilliseconds(durationMilliseconds), () =>
            {
                // This check skips removal when the toast is already gone, for example after a
                // background tap.
                if (PopupNavigation.Instance.PopupStack.Contains(this))
                {
                    PopupNavigation.Instance.RemovePageAsync(this);
                }
                return false;
            });
        }

        public ToastType Type { get; }
    }

    /// <summary>
    /// The loader over the screen while a blocking call or a synchronization runs: it shows
    /// "Synchronizing" (and the progress when known) while the handler's status is visible, and a
    /// cancel button when the handler can cancel. Without withoutDelay it appears only if the work
    /// is still running a moment later.
    /// </summary>
    public class LoadingIndicator : PopupPage
    {
        private const int ShowDelayMilliseconds = 500;
        /// <summary>
        /// Only the last indicator shown is tracked. Hide acts only when its handler matches this
        /// one.
        /// </summary>
        private static LoadingIndicator _current;
        private readonly ILoaderSynchronizationHandler _handler;
        private readonly Label _status = new Label();
        private readonly Button _cancel;

        private LoadingIndicator(ILoaderSynchronizationHandler handler)
        {
            _handler = handler;
            _cancel = new Button { Text = AppResources.StringCancel, Command = new Command(() => _handler?.Cancel()) };
            Content = new StackLayout
            {
                VerticalOptions = LayoutOptions.Center,
                Children = { new ActivityIndicator { IsRunning = true }, _status, _cancel }
            };
            // Refresh runs first so the text is right before any change arrives. Later changes are
            // moved onto the main thread before touching the labels.
            Refresh();
            _handler?.SetVisibilityChangedHandler(() => Device.BeginInvokeOnMainThread(Refresh));
        }

        public static void Show(ILoaderSynchronizationHandler handler, bool withoutDelay)
        {
            var indicator = new LoadingIndicator(handler);
            // _current is set before the delay. A Hide during the 500 ms clears it, and the timer
            // then skips the push, so work shorter than that shows no loader.
            _current = indicator;
            if (withoutDelay)
            {
                PopupNavigation.Instance.PushAsync(indicator, false);
                return;
            }

            Device.StartTimer(System.TimeSpan.FromMilliseconds(ShowDelayMilliseconds), () =>
            {
                // A later Show, or a Hide in between, makes this indicator no longer current, so
                // it is never pushed.
                if (_current == indicator)
                {
                    PopupNavigation.Instance.PushAsync(indicator, false);
                }
                return false;
            });
        }

        public static async Task Hide(ILoaderSynchronizationHandler handler)
        {
            var indicator = _current;
            // A Hide from another handler leaves the newer loader up. Show(null) followed by
            // Hide(null) still matches.
            if (indicator == null || indicator._handler != handler)
            {
                return;
            }

            // _current is cleared first so a pending delayed push no longer fires.
            _current = null;
            // The handler is unhooked so it stops refreshing a page that is being removed.
            indicator._handler?.SetVisibilityChangedHandler(null);
            // If the delay has not run out yet, nothing was pushed and nothing is removed.
            if (PopupNavigation.Instance.PopupStack.Contains(indicator))
            {
                await PopupNavigation.Instance.RemovePageAsync(indicator, false);
            }
        }

        /// <summary>
        /// Back is ignored; only Hide takes the loader away.
        /// </summary>
        protected override bool OnBackButtonPressed() => true;

        private void Refresh()
        {
            // The loader shows "Synchronizing" only for StartedVisible, and "Loading" otherwise. A
            // progress of 40 reads as the synchronizing text followed by " 40%".
            var synchronizing = _handler?.Status == SynchronizationStatus.StartedVisible;
            _status.Text = !synchronizing ? AppResources.StringLoading
                : _handler.Progress.HasValue ? $"{AppResources.StringSynchronizing} {_handler.Progress}%"
                : AppResources.StringSynchronizing;
            // A null handler, or CanCancel false, hides cancel.
            _cancel.IsVisible = _handler?.CanCancel == true;
        }
    }
}
