using Meldaza.ViewModels;
using Xamarin.Forms;

namespace Meldaza
{
    /// <summary>
    /// One flash card on its own (own or shared with the user): its title under the page title.
    /// </summary>
    public class SingleFlashcardDetailPage : ContentPageBase
    {
        public SingleFlashcardDetailPage()
        {
            SetBinding(TitleProperty, new Binding(nameof(SingleFlashcardDetailViewModel.Title)));
            var title = new Label();
            title.SetBinding(Label.TextProperty, "Flashcard.Title");
            Content = new StackLayout { Children = { title } };
        }
    }
}
