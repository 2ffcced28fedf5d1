using Meldaza.Resx;
using Meldaza.ViewModels;
using Xamarin.Forms;

namespace Meldaza
{
    /// <summary>
    /// A list page over a folder view model: its title, the buttons of its commands (each shown
    /// while the property named is true), and its Items drawn by the item template, a tapped item
    /// marked when selected.
    /// </summary>
    public abstract class FolderListPage : ContentPageBase
    {
        /// <summary>
        /// Buttons sit in the order AddButton is called, so each page's constructor sets the order
        /// of its bar.
        /// </summary>
        private readonly StackLayout _bar = new StackLayout { Orientation = StackOrientation.Horizontal };

        /// <summary>
        /// itemTemplate must be a View type with a public parameterless constructor. It is created
        /// once for each cell drawn, so a wrong type throws only when the list first draws an item.
        /// </summary>
        protected FolderListPage(string titlePath, string title, System.Type itemTemplate)
        {
            var heading = new Label { Text = title };
            // When titlePath is given, the binding replaces the fixed title as soon as it
            // resolves. With both null, as in SubFolderPage, the heading stays empty.
            if (titlePath != null)
            {
                heading.SetBinding(Label.TextProperty, titlePath);
            }

            var items = new CollectionView
            {
                ItemTemplate = new DataTemplate(() =>
                {
                    var selected = new Label { Text = "(selected)" };
                    // The template's binding context is each item, so IsSelected is read on the
                    // item and the marker follows its selection.
                    selected.SetBinding(IsVisibleProperty, nameof(FolderItemViewModel.IsSelected));
                    var item = (View)System.Activator.CreateInstance(itemTemplate);
                    // Only a FileListItemTemplate gets the dots on its right. SharedItemTemplate
                    // draws its own dots.
                    if (item is FileListItemTemplate file)
                    {
                        file.RightIcon = MeldazaIconsFont.ThreeDots;
                        file.IsRightIconVisible = true;
                    }
                    return new StackLayout { Children = { selected, item } };
                }),
            };
            // The path resolves on the page's binding context, which is set outside this class;
            // until then the list is empty.
            items.SetBinding(ItemsView.ItemsSourceProperty, "Items");

            // The heading and the bar take their own height, and the list gets all the height left
            // below them.
            var layout = new Grid { RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = GridLength.Star } } };
            layout.Children.Add(heading, 0, 0);
            layout.Children.Add(_bar, 0, 1);
            layout.Children.Add(items, 0, 2);
            Content = layout;
        }

        /// <summary>
        /// Without visiblePath the button is always shown. With visibleWhenFalse it is shown while
        /// the bound value is false.
        /// </summary>
        protected void AddButton(string text, string commandPath, string visiblePath = null, bool visibleWhenFalse = false)
        {
            var button = new Button { Text = text };
            button.SetBinding(Button.CommandProperty, commandPath);
            if (visiblePath != null)
            {
                // A null converter leaves the bool as it is.
                button.SetBinding(IsVisibleProperty, visiblePath, converter: visibleWhenFalse ? new NegateBooleanConverter() : null);
            }
            _bar.Children.Add(button);
        }
    }

    public class CardOrNoteFolderDetailPage : FolderListPage
    {
        /// <summary>
        /// There is no fixed title, so the heading is blank until CurrentFolder.Title resolves.
        /// </summary>
        public CardOrNoteFolderDetailPage() : base("CurrentFolder.Title", null, typeof(FileListItemTemplate))
        {
            AddButton(AppResources.CardOrNoteFolderDetailPageSorting, nameof(CardOrNoteFolderDetailViewModel.FilterCommand));
            AddButton("...", nameof(CardOrNoteFolderDetailViewModel.OptionsCommand));
            AddButton(AppResources.AddFolderPopupPageNewFolder, nameof(CardOrNoteFolderDetailViewModel.NewNoteFolderCommand));
            // Delete and Move show only while something is selected.
            AddButton(AppResources.StringDelete, nameof(CardOrNoteFolderDetailViewModel.DeleteItemsCommand), nameof(CardOrNoteFolderDetailViewModel.SomethingSelected));
            AddButton(AppResources.SharedWithMeContextActionMenuMove, nameof(CardOrNoteFolderDetailViewModel.MoveItemsCommand), nameof(CardOrNoteFolderDetailViewModel.SomethingSelected));
            // Each page names the selection member of its own view model, so this path differs
            // from the one the trash and unfiled pages use.
            AddButton(AppResources.StringCancel, nameof(CardOrNoteFolderDetailViewModel.CloseActionsCommand), "MultiSelection.IsSelectionActive");
            AddButton(AppResources.FlashCardProgressChartPageTitle, nameof(CardOrNoteFolderDetailViewModel.ShowProgressCommand));
        }
    }

    /// <summary>
    /// A folder's progress report (CardOrNoteProgressRevisionViewModel): its global score, then the
    /// share of its items finished, in progress, pending and with no status.
    /// </summary>
    public class CardOrNoteProgressRevisionPage : ViewModelPage
    {
        public CardOrNoteProgressRevisionPage()
        {
            Layout.Children.Add(BoundLabel("Score.GlobalScore", "{0:0}%"));
            Layout.Children.Add(BoundLabel("Score.FinnishedScore", "{0:0}% " + AppResources.RingChartScoreStatusPopupPageFinishedText));
            Layout.Children.Add(BoundLabel("Score.InProgressScore", "{0:0}% " + AppResources.RingChartScoreStatusPopupPageInProgressText));
            Layout.Children.Add(BoundLabel("Score.PendingScore", "{0:0}% " + AppResources.RingChartScoreStatusPopupPagePendingText));
            Layout.Children.Add(BoundLabel("Score.NoStatusScore", "{0:0}% " + AppResources.RingChartScoreStatusPopupPageNoStatus));
        }
    }

    public class SubFolderPage : FolderListPage
    {
        public SubFolderPage() : base(null, null, typeof(FileListItemTemplate))
        {
        }
    }

    public class TrashPage : FolderListPage
    {
        public TrashPage() : base(null, AppResources.CategoryDeleted, typeof(TrashItemTemplate))
        {
            AddButton("...", nameof(TrashViewModel.FolderOptionsCommand));
            AddButton(AppResources.TrashPageTitleRestoreButton, nameof(TrashViewModel.RestoreItemsCommand), nameof(TrashViewModel.SomethingSelected));
            AddButton(AppResources.StringDelete, nameof(TrashViewModel.DeleteItemsCommand), nameof(TrashViewModel.SomethingSelected));
            // Cancel shows only while a multi-selection is active.
            AddButton(AppResources.StringCancel, nameof(TrashViewModel.CancelSelectionCommand), "MultiSelectionDelegate.IsSelectionActive");
        }
    }

    public class SharedFolderPage : FolderListPage
    {
        public SharedFolderPage() : base(null, AppResources.SharedWithMe, typeof(SharedItemTemplate))
        {
        }
    }

    /// <summary>
    /// An item shared with the user: what it is, its title, who shared it; a tap opens it, the
    /// dots its menu.
    /// </summary>
    public class SharedItemTemplate : ContentView
    {
        public SharedItemTemplate()
        {
            var title = new Label();
            title.SetBinding(Label.TextProperty, nameof(SharedItemViewModel.Title));
            var from = new Label();
            // The format puts the resource text, a space, then SharedBy.
            from.SetBinding(Label.TextProperty, nameof(SharedItemViewModel.SharedBy), stringFormat: AppResources.StringSharedWithContact + " {0}");
            var kind = new Label();
            kind.SetBinding(Label.TextProperty, nameof(SharedItemViewModel.SharedType));
            var dots = new Label { Text = "..." };
            var dotsTap = new TapGestureRecognizer();
            dotsTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(SharedItemViewModel.ItemDotsTappedCommand));
            dots.GestureRecognizers.Add(dotsTap);
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(SharedItemViewModel.ItemTappedCommand));
            // The row's tap covers kind, title and sender. The dots sit outside the row, so
            // tapping them runs only the menu command.
            var row = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { kind, title, from } };
            row.GestureRecognizers.Add(tap);
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { row, dots } };
        }
    }

    public class RecentFolderPage : FolderListPage
    {
        public RecentFolderPage() : base(null, AppResources.CategoryRecent, typeof(FileListItemTemplate))
        {
        }
    }

    public class UnfiledFolderPage : FolderListPage
    {
        public UnfiledFolderPage() : base(null, AppResources.CategoryUnfiled, typeof(FileListItemTemplate))
        {
            // Move and cancel follow the same selection rules as on the folder detail page.
            AddButton(AppResources.SharedWithMeContextActionMenuMove, nameof(UnfiledFolderViewModel.MoveItemsCommand), nameof(UnfiledFolderViewModel.SomethingSelected));
            AddButton(AppResources.StringCancel, nameof(UnfiledFolderViewModel.CancelMoveItemsCommand), "MultiSelectionDelegate.IsSelectionActive");
        }
    }

    public class WithReminderFolderPage : FolderListPage
    {
        public WithReminderFolderPage() : base(null, AppResources.CategoryWithReminders, typeof(FileListItemTemplate))
        {
        }
    }
}
