/*
 * Profile page whose layout is defined in its companion XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
	public partial class ProfilePage : ContentPageBase
	{
		public ProfilePage()
		{
			// Builds the XAML-declared content, which must happen before any named control is
			// used.
			InitializeComponent();
		}
	}
}
