/*
 * Pairs a popup with a TaskCompletionSource so callers can await its outcome through
 * PopupClosesWithResult or PopupCloses. The popup ends that wait either through a close call,
 * which pops the page and then sets the result, or through Disappearing, which falls back to the
 * default value.
 */
namespace Meldaza
{
    using System;
    using System.Threading.Tasks;
    using Rg.Plugins.Popup.Contracts;
    using Meldaza.Helpers;

    public class PopupHelper<TResult>
    {
        public PopupHelper(IPopupNavigation navigation)
        {
            Navigation = navigation;
            CompletionSource = new TaskCompletionSource<TResult>();
            AutoCancelCompletitionSource = true;
        }

        public IPopupNavigation Navigation { get; }

        public TaskCompletionSource<TResult> CompletionSource { get; }

        public bool AutoCancelCompletitionSource { get; private set; }

        public Task<TResult> PopupClosesWithResult()
        {
            return CompletionSource.Task;
        }

        public async Task PopupCloses()
        {
            await CompletionSource.Task;
        }

        [System.Runtime.CompilerServices.OverloadResolutionPriority(1)] // ClosePopupAsync(null) closes with no result
        public async Task ClosePopupAsync(TResult result = default)
        {
            // Cleared before PopAsync so that a Disappearing call made while the page is popped
            // does not complete the task with default ahead of the real result.
            AutoCancelCompletitionSource = false;
            await Navigation.PopAsync(animate: true);
            // TrySetResult keeps only the first completion, so a later close or Disappearing call
            // has no effect.
            CompletionSource.TrySetResult(result);
        }

        public async Task ClosePopupAsync(Func<Task<TResult>> action)
        {
            AutoCancelCompletitionSource = false;
            await Navigation.PopAsync(animate: true);
            var result = await action();
            CompletionSource.TrySetResult(result);
        }

        public void ClosePopup(TResult result = default)
        {
            ClosePopupAsync(result).DoAwait();
        }

        public void Disappearing()
        {
            if (AutoCancelCompletitionSource)
            {
                CompletionSource.TrySetResult(default);
            }
        }
    }
}
