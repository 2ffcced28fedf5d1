/*
 * Keeps the template's Options element visible only while the bindable ShowOptions flag is true.
 */
using Xamarin.Forms;

namespace Meldaza
{
    public partial class ContactListItemTemplate
    {
		public bool ShowOptions
		{
			get => (bool)GetValue(ShowOptionsProperty);
			set => SetValue(ShowOptionsProperty,value);
		}
		
        /// <summary>
        /// Each change to the value calls OnShowOptionsChanged on the instance that owns it.
        /// </summary>
        public static readonly BindableProperty ShowOptionsProperty = BindableProperty.Create("ShowOptions",typeof(bool),typeof(ContactListItemTemplate),null,
        	propertyChanged: (b,o,n) => ((ContactListItemTemplate)b).OnShowOptionsChanged() );

        public ContactListItemTemplate()
        {
            InitializeComponent();

            // Runs after InitializeComponent so Options exists, and applies the starting value,
            // since the change callback fires only when the value changes.
            OnShowOptionsChanged();
        }

        void OnShowOptionsChanged()
        {
			Options.IsVisible = ShowOptions;
        }
    }
}
