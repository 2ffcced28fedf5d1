/*
 * Code-behind for a XAML page that adds nothing beyond its declared layout.
 */
using FFImageLoading.Svg.Forms;
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ProfilePicturePage : ContentPageBase
	{
		public ProfilePicturePage()
		{
			// Builds the elements declared in the paired XAML markup.
			InitializeComponent();
		}
	}
}
