using Meldaza.ViewModels;
using Xamarin.Forms;

namespace Meldaza
{
    /// <summary>
    /// A deck shared with the user: its title, its card count and its flash cards.
    /// </summary>
    public class SharedFlashcardDeckPage : ContentPageBase
    {
        public SharedFlashcardDeckPage()
        {
            // Bindings resolve against the BindingContext, read as a SharedFlashcardDeckViewModel.
            // The title comes from its CurrentDeck.
            SetBinding(TitleProperty, new Binding("CurrentDeck.Title"));
            var count = new Label();
            count.SetBinding(Label.TextProperty, nameof(SharedFlashcardDeckViewModel.FlashcardCount));
            // Each row binds the item's Title, read as a SharedItemViewModel.
            var cards = new ListView { ItemTemplate = new DataTemplate(() =>
            {
                var cell = new TextCell();
                cell.SetBinding(TextCell.TextProperty, nameof(SharedItemViewModel.Title));
                return cell;
            }) };
            cards.SetBinding(ListView.ItemsSourceProperty, nameof(SharedFlashcardDeckViewModel.Items));
            Content = new StackLayout { Children = { count, cards } };
        }
    }
}
