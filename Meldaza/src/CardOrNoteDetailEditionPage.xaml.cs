/*
 * Code-behind for a XAML page, compiled at build time, whose constructor only builds the
 * markup-defined interface.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Meldaza.Views.Main.Planning;

using UXDivers.Grial;
using Meldaza.Models.CardOrNote;

namespace Meldaza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CardOrNoteDetailEditionPage : ContentPageBase
    {
        #region Constructor

        public CardOrNoteDetailEditionPage()
        {
            // Builds the page from its compiled XAML, so named elements stay unset until this call
            // returns.
            InitializeComponent();
        }
        #endregion
    }
}
