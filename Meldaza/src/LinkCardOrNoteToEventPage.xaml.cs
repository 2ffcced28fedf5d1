using Xamarin.Forms.Xaml;

namespace Meldaza
{
    /// <summary>
    /// The calendar with the events of the day picked, one to tick and link the note or card to
    /// (LinkCardOrNoteToEventViewModel).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LinkCardOrNoteToEventPage : ContentPageBase
    {
        public LinkCardOrNoteToEventPage()
        {
            InitializeComponent();
        }
    }
}
