/*
 * Shows a carousel with a badge giving the current page number, counted from one. Each appearance
 * or scroll refreshes the number and fades the badge in over 225 ms. While the page is shown, a
 * repeating timer fades it out over 2 seconds. The two flags keep a single timer alive and let it
 * end after the page disappears.
 */
using Meldaza.Utils;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SharedCardOrNoteDetailPage : ContentPageBase
    {
        public SharedCardOrNoteDetailPage()
        {
            InitializeComponent();

            PositionSpan.Text = UpdateCarouselPosition().ToString();
            // Clearing the flag makes the running timer stop itself on its next tick.
            Disappearing += (s, e) => _isPageShown = false;
        }

        private bool _isPageShown;
        private bool _badgeTimerRunning;

        private void StartBadgeTimer()
        {
            // Re-appearing while a timer still ticks reuses that timer instead of starting a
            // second one.
            if (_badgeTimerRunning)
                return;
            _badgeTimerRunning = true;
            // Returning true repeats this every 2 seconds while the page is shown, so the badge starts a
            // 2-second fade within one tick after a scroll shows it.
            Device.StartTimer(new TimeSpan(0, 0, 2), () =>
            {
                if (!_isPageShown)
                {
                    // Reset before stopping so a later appearance can start a new timer.
                    _badgeTimerRunning = false;
                    return false;
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    cardOrNoteBottomPageCount.FadeTo(0, 2000);
                });
                return true;
            });
        }

        protected override void OnAppearingInternal()
        {
            // Must be true before the first tick, or the timer ends at once.
            _isPageShown = true;
            StartBadgeTimer();
            UpdateFramePageCount();
        }

        private void cardOrNoteDetailCarouselView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            UpdateFramePageCount();
        }

        private void UpdateFramePageCount()
        {
            PositionSpan.Text = UpdateCarouselPosition().ToString();
            cardOrNoteBottomPageCount.FadeTo(1, 225);
        }

        private int UpdateCarouselPosition()
        {
            // Position is zero-based, so the first page, Position 0, shows as 1.
            return cardOrNoteDetailCarouselView.Position + 1;
        }
    }
}
