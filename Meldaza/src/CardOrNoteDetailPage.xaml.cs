/*
 * Code-behind for a detail page that shows items in a carousel with a page counter. A repeating
 * two-second timer fades the counter out, and appearing or a carousel position change sets its
 * text and fades it back in. Size changes switch between a landscape layout, with the navigation
 * bar, box view and bottom card hidden, and a portrait layout that restores them. The page unlocks
 * orientation when it appears and locks it to portrait when it disappears, and the timer stops and
 * restarts with the page's visibility.
 */
using System;
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardOrNoteDetailPage : ContentPageBase
    {
        /// <summary>
        /// Last allocated size. Both start at 0, so the first real allocation always counts as a
        /// change and applies a layout.
        /// </summary>
        private double _width;
        private double _height;
        /// <summary>
        /// Carousel position saved across an items rebuild in AndroidForceLayout.
        /// </summary>
        private int toScrollValue;
        private bool _isPageVisible = true;
        /// <summary>
        /// Starts true because the constructor starts the timer. OnAppearingInternal uses it so
        /// only one timer runs at a time.
        /// </summary>
        private bool _fadeTimerRunning = true;
        private Func<bool> _fadeTick;

        public CardOrNoteDetailPage()
        {
            InitializeComponent();

            //carousel position initial
            PositionSpan.Text = UpdateCarouselPosition().ToString();

            //frame label general
            _fadeTick = () =>
            {
                // Once the page has disappeared, the tick clears the running flag and returns
                // false, which stops the timer until the page appears again.
                if (!_isPageVisible)
                {
                    _fadeTimerRunning = false;
                    return false;
                }
                Device.BeginInvokeOnMainThread(() =>
                {
                    cardOrNoteBottomPageCount.FadeTo(0, 2000);
                });
                // Returning true repeats the timer every 2 seconds while the page is shown. Each tick
                // fades the counter out over 2000 ms, so a counter shown after a page change fades
                // at the next tick.
                return true;
            };
            Device.StartTimer(new TimeSpan(0, 0, 2), _fadeTick);
        }

        /// <summary>
        /// Method OnAppearingInternal
        /// </summary>
        protected override void OnAppearingInternal()
        {
            DependencyService.Get<IOrientationLockService>().UnlockOrientation(false);

            _isPageVisible = true;
            // The constructor's timer is still running on first appearance, so a new one starts
            // only after a tick has stopped the old one.
            if (!_fadeTimerRunning)
            {
                _fadeTimerRunning = true;
                Device.StartTimer(new TimeSpan(0, 0, 2), _fadeTick);
            }

            UpdateFramePageCount();
        }

        /// <summary>
        /// Method OnSizeAllocated
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Repeated allocations of the same size are ignored. For example, 800 by 400 counts as
            // landscape, and a later 400 by 800 counts as portrait.
            if (_width != width || _height != height)
            {
                _height = height;
                _width = width;

                if (width > height)
                {
                    //For landscape orientation set the HasNavigationBar to false
                    NavigationPage.SetHasNavigationBar(this, false);
                    ManageOrientationChanges(true);
                }
                else
                {
                    NavigationPage.SetHasNavigationBar(this, true);
                    ManageOrientationChanges(false);
                }
            }
        }

        /// <summary>
        /// Method InvalidateMeasure
        /// </summary>
        protected override void InvalidateMeasure()
        {
            base.InvalidateMeasure();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
        }


        /// <summary>
        /// Method ManageOrientationChanges
        /// </summary>
        /// <param name="orientationLandscape"></param>
        void ManageOrientationChanges(bool orientationLandscape)
        {
            var page = (CardOrNoteDetailPage)this;
            if (page == null)
            {
                return;
            }

            //need to remove the boxviews for fix the orientation issues
            var boxView = page.FindByName<BoxView>("cardOrNoteBoxView");
            var cardView = page.FindByName<UXDivers.Grial.CardView>("bottomCardView");
            if (orientationLandscape)
            {
                // Hiding and disabling the box view and bottom card leaves the carousel as the
                // only content, sized to the full page below.
                boxView.IsVisible = false;
                boxView.IsEnabled = false;
                cardView.IsVisible = false;
                cardView.IsEnabled = false;
                // On iOS the card is also faded out at once. On other platforms the carousel items
                // are rebuilt instead.
                if (Device.RuntimePlatform == "iOS")
                {
                    cardView.FadeTo(0, 0);
                }
                else
                {
                    AndroidForceLayout();
                }
                cardOrNoteDetailCarouselView.WidthRequest = _width;
                cardOrNoteDetailCarouselView.HeightRequest = _height;
            }
            else
            {
                boxView.IsVisible = true;
                boxView.IsEnabled = true;
                cardView.IsVisible = true;
                cardView.IsEnabled = true;
                if (Device.RuntimePlatform == "iOS")
                {
                    cardView.FadeTo(1, 1500);

                }
                else
                {
                    AndroidForceLayout();
                }
                cardOrNoteDetailCarouselView.WidthRequest = _width;
                cardOrNoteDetailCarouselView.HeightRequest = _height;
            }
        }

        /// <summary>
        /// Method AndroidForceLayout
        /// </summary>
        void AndroidForceLayout()
        {
            // Setting the items source to null and back to the same collection makes the carousel
            // rebuild its items. The saved position is then restored, so the same item stays in
            // view.
            toScrollValue = cardOrNoteDetailCarouselView.Position;

            var items = this.cardOrNoteDetailCarouselView.ItemsSource;
            this.cardOrNoteDetailCarouselView.ItemsSource = null;
            this.cardOrNoteDetailCarouselView.ItemsSource = items;
            cardOrNoteDetailCarouselView.Position = toScrollValue;
        }

        /// <summary>
        /// Method OnDisappearing
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _isPageVisible = false;
            // Pairs with the unlock in OnAppearingInternal, so other pages stay in portrait.
            DependencyService.Get<IOrientationLockService>().LockOrientation(OrientationLock.Portrait);
        }

        /// <summary>
        /// Method cardOrNoteDetailCarouselView_Scrolled
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cardOrNoteDetailCarouselView_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
        }

        private void UpdateFramePageCount()
        {
            if (BindingContext is ViewModels.CardOrNoteDetailViewModel cardOrNoteDetailViewModel)
            {
                // The counter shows the current page's SortOrder, not the carousel index. If there
                // is no current page, the text becomes null.
                PositionSpan.Text = cardOrNoteDetailViewModel.CurrentPage?.SortOrder.ToString();
            }
            // Shows the counter again over 225 ms. The next timer tick fades it out.
            cardOrNoteBottomPageCount.FadeTo(1, 225);
        }

        private int UpdateCarouselPosition()
        {
            // Converts the zero-based carousel index to a one-based display number. For example,
            // position 0 shows "1".
            return cardOrNoteDetailCarouselView.Position + 1;
        }

        private void cardOrNoteDetailCarouselView_PositionChanged(object sender, PositionChangedEventArgs e)
        {
            // Each swipe refreshes the counter text and makes it visible again.
            UpdateFramePageCount();
        }
    }
}
