using System;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Meldaza.Models;
using Meldaza.Resx;
using Meldaza.ViewModels;
using Xamarin.Forms;

namespace Meldaza
{
    /// <summary>
    /// The active agenda's name over the calendar; a tap runs Command (to switch agendas).
    /// </summary>
    public class AgendaPickerView : ContentView
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(AgendaPickerView));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(AgendaPickerView));

        public AgendaPickerView()
        {
            var title = new Label { VerticalOptions = LayoutOptions.Center };
            // Sourced from this view, so the label follows Title whatever the BindingContext is. A
            // null Command makes the tap do nothing.
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            Content = title;
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            GestureRecognizers.Add(tap);
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }

    /// <summary>
    /// A page of the note or card being edited: its image; a tap runs ItemTappedCommand with the
    /// page when the pages can be selected. With CanDragAndDrop, dragging a page onto another runs
    /// the drag and drop commands (Forms' drag and drop gestures).
    /// </summary>
    public class EditCardOrNoteItemTemplate : ContentView
    {
        public static readonly BindableProperty IsSelectableProperty = BindableProperty.Create(nameof(IsSelectable), typeof(bool), typeof(EditCardOrNoteItemTemplate), false);
        public static readonly BindableProperty ItemTappedCommandProperty = BindableProperty.Create(nameof(ItemTappedCommand), typeof(ICommand), typeof(EditCardOrNoteItemTemplate));
        public static readonly BindableProperty DragStartingCommandProperty = BindableProperty.Create(nameof(DragStartingCommand), typeof(ICommand), typeof(EditCardOrNoteItemTemplate));
        public static readonly BindableProperty DragStartingCommandParameterProperty = BindableProperty.Create(nameof(DragStartingCommandParameter), typeof(object), typeof(EditCardOrNoteItemTemplate));
        public static readonly BindableProperty DragLeaveCommandProperty = BindableProperty.Create(nameof(DragLeaveCommand), typeof(ICommand), typeof(EditCardOrNoteItemTemplate));
        public static readonly BindableProperty DragLeaveCommandParameterProperty = BindableProperty.Create(nameof(DragLeaveCommandParameter), typeof(object), typeof(EditCardOrNoteItemTemplate));
        public static readonly BindableProperty DragOverCommandProperty = BindableProperty.Create(nameof(DragOverCommand), typeof(ICommand), typeof(EditCardOrNoteItemTemplate));
        public static readonly BindableProperty DragOverCommandParameterProperty = BindableProperty.Create(nameof(DragOverCommandParameter), typeof(object), typeof(EditCardOrNoteItemTemplate));
        public static readonly BindableProperty DropCommandProperty = BindableProperty.Create(nameof(DropCommand), typeof(ICommand), typeof(EditCardOrNoteItemTemplate));
        public static readonly BindableProperty DropCommandParameterProperty = BindableProperty.Create(nameof(DropCommandParameter), typeof(object), typeof(EditCardOrNoteItemTemplate));

        public EditCardOrNoteItemTemplate()
        {
            var image = new ImageControl();
            // Bound to the BindingContext, which is the CardOrNotePage the row shows.
            image.SetBinding(ImageControl.ImageProperty, nameof(CardOrNotePage.BlobImageId));
            image.SetBinding(ImageControl.KindProperty, new Binding(nameof(CardOrNotePage.IsNote), converter: new BoolToImageKind()));
            Content = image;
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // The tap is ignored unless the page is selectable and the command accepts the
                    // bound page, which is also the parameter.
                    if (IsSelectable && ItemTappedCommand?.CanExecute(BindingContext) == true)
                    {
                        ItemTappedCommand.Execute(BindingContext);
                    }
                })
            });
        }

        /// <summary>
        /// A plain property, not a bindable one: it can be set in markup or code but not bound.
        /// </summary>
        private bool _canDragAndDrop;
        public bool CanDragAndDrop
        {
            get => _canDragAndDrop;
            set
            {
                // The drag and drop recognizers are added only on the first change to true, so
                // they never appear twice. Later changes only record the value.
                if (value && !_canDragAndDrop)
                {
                    var drag = new DragGestureRecognizer();
                    // Sourced from this view, so the commands and parameters set on the template
                    // reach the recognizers whatever the BindingContext is.
                    drag.SetBinding(DragGestureRecognizer.DragStartingCommandProperty, new Binding(nameof(DragStartingCommand), source: this));
                    drag.SetBinding(DragGestureRecognizer.DragStartingCommandParameterProperty, new Binding(nameof(DragStartingCommandParameter), source: this));
                    var drop = new DropGestureRecognizer();
                    drop.SetBinding(DropGestureRecognizer.DragOverCommandProperty, new Binding(nameof(DragOverCommand), source: this));
                    drop.SetBinding(DropGestureRecognizer.DragOverCommandParameterProperty, new Binding(nameof(DragOverCommandParameter), source: this));
                    drop.SetBinding(DropGestureRecognizer.DragLeaveCommandProperty, new Binding(nameof(DragLeaveCommand), source: this));
                    drop.SetBinding(DropGestureRecognizer.DragLeaveCommandParameterProperty, new Binding(nameof(DragLeaveCommandParameter), source: this));
                    drop.SetBinding(DropGestureRecognizer.DropCommandProperty, new Binding(nameof(DropCommand), source: this));
                    drop.SetBinding(DropGestureRecognizer.DropCommandParameterProperty, new Binding(nameof(DropCommandParameter), source: this));
                    GestureRecognizers.Add(drag);
                    GestureRecognizers.Add(drop);
                }
                _canDragAndDrop = value;
            }
        }
        public bool IsSelectable { get => (bool)GetValue(IsSelectableProperty); set => SetValue(IsSelectableProperty, value); }
        public ICommand ItemTappedCommand { get => (ICommand)GetValue(ItemTappedCommandProperty); set => SetValue(ItemTappedCommandProperty, value); }
        public ICommand DragStartingCommand { get => (ICommand)GetValue(DragStartingCommandProperty); set => SetValue(DragStartingCommandProperty, value); }
        public object DragStartingCommandParameter { get => GetValue(DragStartingCommandParameterProperty); set => SetValue(DragStartingCommandParameterProperty, value); }
        public ICommand DragLeaveCommand { get => (ICommand)GetValue(DragLeaveCommandProperty); set => SetValue(DragLeaveCommandProperty, value); }
        public object DragLeaveCommandParameter { get => GetValue(DragLeaveCommandParameterProperty); set => SetValue(DragLeaveCommandParameterProperty, value); }
        public ICommand DragOverCommand { get => (ICommand)GetValue(DragOverCommandProperty); set => SetValue(DragOverCommandProperty, value); }
        public object DragOverCommandParameter { get => GetValue(DragOverCommandParameterProperty); set => SetValue(DragOverCommandParameterProperty, value); }
        public ICommand DropCommand { get => (ICommand)GetValue(DropCommandProperty); set => SetValue(DropCommandProperty, value); }
        public object DropCommandParameter { get => GetValue(DropCommandParameterProperty); set => SetValue(DropCommandParameterProperty, value); }

        private class BoolToImageKind : IValueConverter
        {
            /// <summary>
            /// Only true gives the note image. False, null or any other value gives the card image.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is true ? ImageKind.EditNote : ImageKind.EditCard;

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The sizes of the event templates' resources for AdaptableContentView; the templates use no
    /// key of their own from them.
    /// </summary>
    public class EventSizeResources : ResourceDictionary
    {
    }

    public class EventAlertSizeResources : ResourceDictionary
    {
    }

    /// <summary>
    /// A flash card: its front or its back as FlashcardVisibility says (the front when both).
    /// </summary>
    public class FlipCardView : ContentView
    {
        public static readonly BindableProperty FrontViewProperty =
            BindableProperty.Create(nameof(FrontView), typeof(View), typeof(FlipCardView), propertyChanged: (b, o, n) => ((FlipCardView)b).Show());

        public static readonly BindableProperty BackViewProperty =
            BindableProperty.Create(nameof(BackView), typeof(View), typeof(FlipCardView), propertyChanged: (b, o, n) => ((FlipCardView)b).Show());

        public static readonly BindableProperty FlashcardVisibilityProperty =
            BindableProperty.Create(nameof(FlashcardVisibility), typeof(FlashcardVisibility), typeof(FlipCardView), FlashcardVisibility.FrontAndBack,
                propertyChanged: (b, o, n) => ((FlipCardView)b).Show());

        public View FrontView { get => (View)GetValue(FrontViewProperty); set => SetValue(FrontViewProperty, value); }

        public View BackView { get => (View)GetValue(BackViewProperty); set => SetValue(BackViewProperty, value); }

        public FlashcardVisibility FlashcardVisibility
        {
            get => (FlashcardVisibility)GetValue(FlashcardVisibilityProperty);
            set => SetValue(FlashcardVisibilityProperty, value);
        }

        /// <summary>
        /// Only Back shows the back. Front, FrontAndBack and anything else show the front. Content
        /// stays null until the chosen view is set.
        /// </summary>
        private void Show() => Content = FlashcardVisibility == FlashcardVisibility.Back ? BackView : FrontView;
    }

    /// <summary>
    /// Makes its content from VisibleTemplate the first time it is visible; with
    /// PreserveVisibleView the content is kept when it is hidden again.
    /// </summary>
    public class LazyCreationView : ContentView
    {
        public DataTemplate VisibleTemplate { get; set; }

        public bool PreserveVisibleView { get; set; }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Parent is watched as well as IsVisible. IsVisible starts true and raises no change
            // until it is set, so being attached is the first chance to make a visible view's
            // content.
            if (propertyName == IsVisibleProperty.PropertyName || propertyName == nameof(Parent))
            {
                // The Content null check means the template is created once and kept while the
                // view stays visible. VisibleTemplate is a plain property, so setting it later
                // creates nothing until the next IsVisible or Parent change.
                if (IsVisible && Content == null && VisibleTemplate != null)
                {
                    Content = (View)VisibleTemplate.CreateContent();
                }
                else if (!IsVisible && !PreserveVisibleView)
                {
                    // Without PreserveVisibleView, hiding drops the content. Showing it again
                    // builds a new one from the template, and the old view's state is lost.
                    Content = null;
                }
            }
        }
    }

    /// <summary>
    /// A memo selected for deletion shows dimmed.
    /// </summary>
    public class SelectedToDeleteBlurConverter : IValueConverter
    {
        /// <summary>
        /// Half opacity when selected; any other value, null included, gives full opacity.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is true ? 0.5 : 1.0;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// True when every value is true.
    /// </summary>
    public class AllTrueMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// A null array is false. An empty array is true, since All holds on no values. Only boxed
        /// true counts, so a null or unset value makes the result false.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) => values != null && values.All(v => v is true);

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// The loading wheel of the tutorial slides.
    /// </summary>
    public class ActivityIndicatorNoBorder : ActivityIndicator
    {
        public ActivityIndicatorNoBorder()
        {
            // Spins from creation, with no binding needed.
            IsRunning = true;
        }
    }

    /// <summary>
    /// The small revision bar of a folder (IntProgress from 0 to 100).
    /// </summary>
    public class CustomProgressBar : ProgressBar
    {
        public static readonly BindableProperty IntProgressProperty =
            BindableProperty.Create(nameof(IntProgress), typeof(int), typeof(CustomProgressBar), 0,
                propertyChanged: (b, o, n) => ((CustomProgressBar)b).Progress = (int)n / 100.0);

        public int IntProgress
        {
            get => (int)GetValue(IntProgressProperty);
            set => SetValue(IntProgressProperty, value);
        }
    }

    /// <summary>
    /// What a list shows when it is empty: its icon and two lines of text.
    /// </summary>
    public class EmptyIcon : ContentView
    {
        public EmptyIcon()
        {
            var icon = new Image();
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(Icon), source: this));
            var first = new Label { HorizontalTextAlignment = TextAlignment.Center };
            first.SetBinding(Label.TextProperty, new Binding(nameof(FirstText), source: this));
            var second = new Label { HorizontalTextAlignment = TextAlignment.Center };
            second.SetBinding(Label.TextProperty, new Binding(nameof(SecondText), source: this));
            Content = new StackLayout { Children = { icon, first, second } };
        }

        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(EmptyIcon));
        public static readonly BindableProperty FirstTextProperty = BindableProperty.Create(nameof(FirstText), typeof(string), typeof(EmptyIcon));
        public static readonly BindableProperty SecondTextProperty = BindableProperty.Create(nameof(SecondText), typeof(string), typeof(EmptyIcon));

        public ImageSource Icon { get => (ImageSource)GetValue(IconProperty); set => SetValue(IconProperty, value); }
        public string FirstText { get => (string)GetValue(FirstTextProperty); set => SetValue(FirstTextProperty, value); }
        public string SecondText { get => (string)GetValue(SecondTextProperty); set => SetValue(SecondTextProperty, value); }
    }

    /// <summary>
    /// An icon (a glyph of the icon font) that runs Command when tapped.
    /// </summary>
    public class IconButton : Button
    {
        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(string), typeof(IconButton), propertyChanged: (b, o, n) => ((IconButton)b).Text = (string)n);

        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
    }

    /// <summary>
    /// Where a trashed item was: its folders, outermost first, then the item.
    /// </summary>
    public class PathView : Label
    {
        public static readonly BindableProperty PathProperty =
            BindableProperty.Create(nameof(Path), typeof(FolderItemViewModel), typeof(PathView),
                propertyChanged: (b, o, n) => ((PathView)b).Text = n == null ? null : string.Join(" > ", (((FolderItemViewModel)n).Dto.DeletedItemParentFolders ?? new string[0]).Append(((FolderItemViewModel)n).Title)));

        public static readonly BindableProperty FontColorProperty =
            BindableProperty.Create(nameof(FontColor), typeof(Color), typeof(PathView), Color.Default, propertyChanged: (b, o, n) => ((PathView)b).TextColor = (Color)n);

        public FolderItemViewModel Path
        {
            get => (FolderItemViewModel)GetValue(PathProperty);
            set => SetValue(PathProperty, value);
        }

        public Color FontColor
        {
            get => (Color)GetValue(FontColorProperty);
            set => SetValue(FontColorProperty, value);
        }
    }

    /// <summary>
    /// A row of the settings: its title (plain or formatted), a switch (Switch), an arrow that
    /// runs TappedCommand (Navigation) or a text; IsLastItem leaves out the separator.
    /// </summary>
    public class ProfileSettingsItem : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(ProfileSettingsItem));
        public static readonly BindableProperty FormattedTitleProperty = BindableProperty.Create(nameof(FormattedTitle), typeof(FormattedString), typeof(ProfileSettingsItem));
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ProfileSettingsItem));
        public static readonly BindableProperty ActionTypeProperty = BindableProperty.Create(nameof(ActionType), typeof(ProfileSettingType), typeof(ProfileSettingsItem), ProfileSettingType.None);
        /// <summary>
        /// Two-way by default, so a flipped switch flows back to the bound setting without naming a
        /// mode.
        /// </summary>
        public static readonly BindableProperty SwitchValueProperty = BindableProperty.Create(nameof(SwitchValue), typeof(bool), typeof(ProfileSettingsItem), false, BindingMode.TwoWay);
        public static readonly BindableProperty IsLastItemProperty = BindableProperty.Create(nameof(IsLastItem), typeof(bool), typeof(ProfileSettingsItem), false);
        public static readonly BindableProperty TappedCommandProperty = BindableProperty.Create(nameof(TappedCommand), typeof(ICommand), typeof(ProfileSettingsItem));

        public ProfileSettingsItem()
        {
            var title = new Label { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.StartAndExpand };
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            var text = new Label { VerticalOptions = LayoutOptions.Center };
            text.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            var toggle = new Switch();
            toggle.SetBinding(Switch.IsToggledProperty, new Binding(nameof(SwitchValue), BindingMode.TwoWay, source: this));
            // The switch shows only on Switch rows; the text label shows on every row.
            toggle.SetBinding(IsVisibleProperty, new Binding(nameof(ActionType), source: this, converter: new IsActionType(ProfileSettingType.Switch)));
            var row = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { title, text, toggle } };
            Content = row;
            // FormattedString is not bound, so each new FormattedTitle is copied onto the label
            // here.
            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(FormattedTitle))
                {
                    title.FormattedText = FormattedTitle;
                }
            };
            GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // Only Navigation rows react to a tap; the command gets a null parameter.
                    if (ActionType == ProfileSettingType.Navigation && TappedCommand?.CanExecute(null) == true)
                    {
                        TappedCommand.Execute(null);
                    }
                })
            });
        }

        public string Title { get => (string)GetValue(TitleProperty); set => SetValue(TitleProperty, value); }
        public FormattedString FormattedTitle { get => (FormattedString)GetValue(FormattedTitleProperty); set => SetValue(FormattedTitleProperty, value); }
        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public ProfileSettingType ActionType { get => (ProfileSettingType)GetValue(ActionTypeProperty); set => SetValue(ActionTypeProperty, value); }
        public bool SwitchValue { get => (bool)GetValue(SwitchValueProperty); set => SetValue(SwitchValueProperty, value); }
        public bool IsLastItem { get => (bool)GetValue(IsLastItemProperty); set => SetValue(IsLastItemProperty, value); }
        public ICommand TappedCommand { get => (ICommand)GetValue(TappedCommandProperty); set => SetValue(TappedCommandProperty, value); }

        private class IsActionType : IValueConverter
        {
            private readonly ProfileSettingType _type;

            public IsActionType(ProfileSettingType type) => _type = type;

            /// <summary>
            /// True only for a ProfileSettingType equal to the one given; null and other types give
            /// false.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is ProfileSettingType type && type == _type;

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The heading row of a group of settings.
    /// </summary>
    public class ProfileSettingHeaderItem : ProfileSettingsItem
    {
    }

    /// <summary>
    /// A colour chip of the folder and event forms: its colour (none: white), ticked when
    /// selected; a tap runs Command with CommandParameter.
    /// </summary>
    public class ColorSelectionItemTemplate : ContentView
    {
        /// <summary>
        /// One value sizes both sides, so the chip is square: 40 by 40 by default.
        /// </summary>
        public static readonly BindableProperty SizeProperty = BindableProperty.Create(nameof(Size), typeof(double), typeof(ColorSelectionItemTemplate), 40.0);
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ColorSelectionItemTemplate));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ColorSelectionItemTemplate));

        public ColorSelectionItemTemplate()
        {
            var chip = new BoxView();
            // Bound to the BindingContext, which is the ColorItem the chip shows.
            chip.SetBinding(BoxView.ColorProperty, new Binding(nameof(ColorItem.ColorValue), converter: new ColorValueToColor()));
            chip.SetBinding(HeightRequestProperty, new Binding(nameof(Size), source: this));
            chip.SetBinding(WidthRequestProperty, new Binding(nameof(Size), source: this));
            var tick = new Label { Text = "✓", HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            tick.SetBinding(IsVisibleProperty, nameof(ColorItem.IsSelected));
            // Both children sit in the grid's single cell, so the tick lies over the chip.
            Content = new Grid { Children = { chip, tick } };
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(Command), source: this));
            tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(CommandParameter), source: this));
            GestureRecognizers.Add(tap);
        }

        public double Size { get => (double)GetValue(SizeProperty); set => SetValue(SizeProperty, value); }
        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }
        public object CommandParameter { get => GetValue(CommandParameterProperty); set => SetValue(CommandParameterProperty, value); }

        private class ColorValueToColor : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
                value is int id ? Helpers.ColorHelper.GetEventColor(id) : Color.White;

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
        }
    }

    /// <summary>
    /// The files tab of the main page: the search field (a tap opens the search), the category
    /// filter and sort, and the items of the category through their template.
    /// </summary>
    public class FileListView : ContentView
    {
        public FileListView()
        {
            var search = new Label { Text = AppResources.FileListViewSearchbarText };
            var searchTap = new TapGestureRecognizer();
            // These bindings use the BindingContext, which holds MainViewModel's commands and
            // items.
            searchTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(MainViewModel.SearchTappedCommand));
            search.GestureRecognizers.Add(searchTap);

            var filter = new Button { Text = AppResources.MainPageCategoriesTitle };
            filter.SetBinding(Button.CommandProperty, nameof(MainViewModel.FilterCommand));
            var sort = new Button { Text = AppResources.CardOrNotesSortingOptions };
            sort.SetBinding(Button.CommandProperty, nameof(MainViewModel.SortCommand));
            var addFolder = new Button { Text = AppResources.AddFolderPopupPageAddFolder };
            addFolder.SetBinding(Button.CommandProperty, nameof(MainViewModel.AddFolderCommand));

            // Every row of the list shows the three-dots icon on its right.
            var items = new CollectionView { ItemTemplate = new DataTemplate(() => new FileListItemTemplate { RightIcon = MeldazaIconsFont.ThreeDots, IsRightIconVisible = true }) };
            items.SetBinding(ItemsView.ItemsSourceProperty, nameof(MainViewModel.Items));

            // The toolbar row takes its own height, and the list fills what is left.
            var layout = new Grid { RowDefinitions = { new RowDefinition { Height = GridLength.Auto }, new RowDefinition { Height = GridLength.Star } } };
            layout.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { search, filter, sort, addFolder } }, 0, 0);
            layout.Children.Add(items, 0, 1);
            Content = layout;
        }
    }

    /// <summary>
    /// A row of the search page (a SearchRowViewModel): its title over its detail; a tap runs the
    /// row's TapCommand.
    /// </summary>
    public class SearchItemTemplate : ContentView
    {
        public SearchItemTemplate()
        {
            var title = new Label();
            // The BindingContext is a SearchRowViewModel. Recent queries have a null Detail, so
            // their second line is empty.
            title.SetBinding(Label.TextProperty, nameof(SearchRowViewModel.Title));
            var detail = new Label { FontSize = 12 };
            detail.SetBinding(Label.TextProperty, nameof(SearchRowViewModel.Detail));
            Content = new StackLayout { Padding = new Thickness(20, 10), Children = { title, detail } };
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(SearchRowViewModel.TapCommand));
            GestureRecognizers.Add(tap);
        }
    }

    /// <summary>
    /// A recent query of the search page, shown and tapped as a result row is.
    /// </summary>
    public class RecentQueryItemTemplate : SearchItemTemplate
    {
    }
}
