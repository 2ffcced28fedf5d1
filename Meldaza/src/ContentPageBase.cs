/*
 * Base page that binds its State and Title to the PageState and Title properties of whatever
 * BindingContext it receives, and passes appearance handling to subclasses through
 * OnAppearingInternal.
 */
using Prism.Navigation;
using Xamarin.Forms;
namespace Meldaza
{
    public class ContentPageBase : ContentPage
    {
        #region constructor 
        public ContentPageBase()
        {
            // These bindings resolve against the BindingContext; if the context has no PageState,
            // State keeps its default of Normal.
            SetBinding(StateProperty, new Binding("PageState"));
            SetBinding(Xamarin.Forms.Page.TitleProperty, new Binding("Title"));
        }
        #endregion
        #region  State
        public PageState State
        {
            get => (PageState)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }
        private void UpdateState(PageState previousState)
        {
        }

        private View BuildErrorContent()
        {
            return new Meldaza.ErrorContentTemplate();
        }

        private View BuildEmptyContent()
        {
            return new Meldaza.EmptyContentTemplate();
        }

        #endregion
        //Property Declaration 
        /// Using a BindableProperty as the backing store for State.  This enables animation, styling, binding, etc...
        public static readonly BindableProperty StateProperty = BindableProperty.Create(nameof(State), typeof(PageState), typeof(ContentPageBase),PageState.Normal,BindingMode.OneWay,
            propertyChanged: 
                            (bindable, oldValue, newValue) => ((Meldaza.ContentPageBase)bindable).UpdateState((PageState)oldValue));

        /// <summary>
        /// Sealed so that base.OnAppearing always runs first; subclasses override
        /// OnAppearingInternal instead.
        /// </summary>
        protected sealed override void OnAppearing()
        {
            base.OnAppearing();
            OnAppearingInternal();
        }

        protected virtual void OnAppearingInternal() {}
    }
}
