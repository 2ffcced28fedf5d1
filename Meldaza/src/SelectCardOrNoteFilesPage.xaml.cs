using Xamarin.Forms.Xaml;

namespace Meldaza
{
    /// <summary>
    /// The pages of the folder's notes or cards, grouped by note or card, to tick and copy or move
    /// into the note or card being edited (SelectCardOrNoteFilesViewModel).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectCardOrNoteFilesPage : ContentPageBase
    {
        public SelectCardOrNoteFilesPage()
        {
            InitializeComponent();
        }
    }
}
