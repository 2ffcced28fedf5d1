/*
 * Moves an attached view upward when the on-screen keyboard's height changes, but only on short
 * windows. Attaching subscribes to the keyboard service's height event and remembers the view.
 * Detaching unsubscribes and clears the view, so a detached view is never moved. The service is
 * resolved once and cached in a static field shared by every instance.
 */
using Meldaza.Services.Api;
using Xamarin.Forms;

namespace Meldaza
{
    public class KeyboardAdjustmentBehavior : Behavior<View>
    {
        private static IKeyboardServices _KeyboardService;
        private View _attachedToView;

        private IKeyboardServices KeyboardService
        {
            get
            {
                if (_KeyboardService == null)
                {
                    _KeyboardService = DependencyService.Get<IKeyboardServices>();
                }
                return _KeyboardService;
            }
        }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            KeyboardService.KeyboardHeightChanged += OnKeyboardHeightChanged;
            _attachedToView = bindable;
        }

        protected override void OnDetachingFrom(View bindable)
        {
            base.OnDetachingFrom(bindable);
            KeyboardService.KeyboardHeightChanged -= OnKeyboardHeightChanged;
            _attachedToView = null;
        }

        private void OnKeyboardHeightChanged(object sender, double e)
        {
            double windowHeight = Application.Current.MainPage.Height;
            var view = _attachedToView;

            // Only windows under 660 units tall are adjusted. The top margin becomes the keyboard
            // height divided by 2.5, negated: a 300-unit keyboard gives a top margin of -120.
            if (windowHeight < 660 && view != null)
            {
                view.Margin = new Thickness(0, -e / 2.5, 0, 0);
            }
        }
    }
}
