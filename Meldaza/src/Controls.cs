using System.Text.RegularExpressions;
using System.Windows.Input;
using Meldaza.Resx;
using Xamarin.Forms;

namespace Meldaza
{
    /// <summary>
    /// The entry of the sign-in forms: it knows whether its value is wrong or valid (for the
    /// border colour) and runs UnfocusedCommand when the user leaves it.
    /// </summary>
    public class CustomEntry : Entry
    {
        /// <summary>
        /// Both are false by default: a new entry shows neither the error nor the valid state until
        /// the view model sets one.
        /// </summary>
        public static readonly BindableProperty HasErrorProperty =
            BindableProperty.Create(nameof(HasError), typeof(bool), typeof(CustomEntry), false);

        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(CustomEntry), false);

        /// <summary>
        /// Off by default, so a valid value keeps the normal border unless the form asks for the
        /// valid colour.
        /// </summary>
        public static readonly BindableProperty ShowValidBorderColorProperty =
            BindableProperty.Create(nameof(ShowValidBorderColor), typeof(bool), typeof(CustomEntry), false);

        /// <summary>
        /// No default: while this is null, leaving the entry does nothing.
        /// </summary>
        public static readonly BindableProperty UnfocusedCommandProperty =
            BindableProperty.Create(nameof(UnfocusedCommand), typeof(ICommand), typeof(CustomEntry));

        public CustomEntry()
        {
            Unfocused += (s, e) =>
            {
                // Runs only when the command exists and CanExecute(null) is true; a disabled
                // command is skipped, not executed.
                if (UnfocusedCommand?.CanExecute(null) == true)
                {
                    UnfocusedCommand.Execute(null);
                }
            };
        }

        public bool HasError
        {
            get => (bool)GetValue(HasErrorProperty);
            set => SetValue(HasErrorProperty, value);
        }

        public bool IsValid
        {
            get => (bool)GetValue(IsValidProperty);
            set => SetValue(IsValidProperty, value);
        }

        public bool ShowValidBorderColor
        {
            get => (bool)GetValue(ShowValidBorderColorProperty);
            set => SetValue(ShowValidBorderColorProperty, value);
        }

        public ICommand UnfocusedCommand
        {
            get => (ICommand)GetValue(UnfocusedCommandProperty);
            set => SetValue(UnfocusedCommandProperty, value);
        }
    }

    /// <summary>
    /// A social sign-in button: the provider's logo beside its text.
    /// </summary>
    public class LoginButtonTemplate : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(LoginButtonTemplate));

        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(LoginButtonTemplate));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(LoginButtonTemplate));

        /// <summary>
        /// Color.Default leaves the button's platform text colour.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(LoginButtonTemplate), Color.Default);

        public LoginButtonTemplate()
        {
            var button = new Button();
            // Bound with source: this, so the button follows the template's own properties, not
            // the BindingContext it inherits from the page.
            button.SetBinding(Button.TextProperty, new Binding(nameof(Text), source: this));
            button.SetBinding(Button.ImageSourceProperty, new Binding(nameof(Source), source: this));
            button.SetBinding(Button.CommandProperty, new Binding(nameof(Command), source: this));
            button.SetBinding(Button.TextColorProperty, new Binding(nameof(TextColor), source: this));
            // Fixed white and not bindable, so every such button shares this background.
            button.BackgroundColor = Color.White;
            Content = button;
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }
    }

    /// <summary>
    /// The hidden entry that takes the digits of the activation code.
    /// </summary>
    public class NoBorderEntry : Entry
    {
    }

    /// <summary>
    /// The carousel of the pages of a note or card.
    /// </summary>
    public class ExtendedCarouselView : CarouselView
    {
    }

    /// <summary>
    /// The name entry of the folder popups: characters matching InvalidCharactersRegex are taken
    /// out as they are typed.
    /// </summary>
    public class DeletableInputControl : Entry
    {
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(DeletableInputControl), Color.Default);

        public static readonly BindableProperty InvalidCharactersRegexProperty =
            BindableProperty.Create(nameof(InvalidCharactersRegex), typeof(string), typeof(DeletableInputControl));

        public DeletableInputControl()
        {
            // Writing the filtered text raises TextChanged once more. That pass removes nothing
            // and writes an equal value, which raises no further change, so the loop ends. With
            // the pattern "[0-9]", typing "ab1" leaves "ab".
            TextChanged += (s, e) => Text = RemoveInvalidCharacters(e.NewTextValue, InvalidCharactersRegex);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        public string InvalidCharactersRegex
        {
            get => (string)GetValue(InvalidCharactersRegexProperty);
            set => SetValue(InvalidCharactersRegexProperty, value);
        }

        internal static string RemoveInvalidCharacters(string text, string regex)
        {
            // A null or empty text or pattern returns the text as it is, so nothing is filtered
            // until a pattern is set. A pattern that is not a valid regular expression makes
            // Regex.Replace throw ArgumentException on every change.
            return string.IsNullOrEmpty(text) || string.IsNullOrEmpty(regex) ? text : Regex.Replace(text, regex, string.Empty);
        }
    }

    /// <summary>
    /// The search field: it runs OnFocusCommand and OnUnfocusCommand as it gains and loses the
    /// focus, and takes out characters matching InvalidCharactersRegex.
    /// </summary>
    public class SearchBarControl : SearchBar
    {
        public static readonly BindableProperty OnFocusCommandProperty =
            BindableProperty.Create(nameof(OnFocusCommand), typeof(ICommand), typeof(SearchBarControl));

        public static readonly BindableProperty OnUnfocusCommandProperty =
            BindableProperty.Create(nameof(OnUnfocusCommand), typeof(ICommand), typeof(SearchBarControl));

        public static readonly BindableProperty InvalidCharactersRegexProperty =
            BindableProperty.Create(nameof(InvalidCharactersRegex), typeof(string), typeof(SearchBarControl));

        public SearchBarControl()
        {
            // Set in the constructor, so a Placeholder given in XAML, which is applied afterwards,
            // takes its place.
            Placeholder = AppResources.SearchBarControlPlaceHolder;
            // Unlike CustomEntry, these commands run without asking CanExecute; only a null
            // command is skipped.
            Focused += (s, e) => OnFocusCommand?.Execute(null);
            Unfocused += (s, e) => OnUnfocusCommand?.Execute(null);
            // Same filter as DeletableInputControl, with the same single extra pass on each
            // change.
            TextChanged += (s, e) => Text = DeletableInputControl.RemoveInvalidCharacters(e.NewTextValue, InvalidCharactersRegex);
        }

        public ICommand OnFocusCommand
        {
            get => (ICommand)GetValue(OnFocusCommandProperty);
            set => SetValue(OnFocusCommandProperty, value);
        }

        public ICommand OnUnfocusCommand
        {
            get => (ICommand)GetValue(OnUnfocusCommandProperty);
            set => SetValue(OnUnfocusCommandProperty, value);
        }

        public string InvalidCharactersRegex
        {
            get => (string)GetValue(InvalidCharactersRegexProperty);
            set => SetValue(InvalidCharactersRegexProperty, value);
        }
    }

    /// <summary>
    /// The web view of the terms page: Loaded turns true once the page has been shown.
    /// </summary>
    public class CustomWebView : WebView
    {
        public static readonly BindableProperty LoadedProperty =
            BindableProperty.Create(nameof(Loaded), typeof(bool), typeof(CustomWebView), false);

        public CustomWebView()
        {
            // Navigated fires after each navigation of the view. Nothing here sets Loaded back to
            // false, so it stays true after the first.
            Navigated += (s, e) => Loaded = true;
        }

        public bool Loaded
        {
            get => (bool)GetValue(LoadedProperty);
            set => SetValue(LoadedProperty, value);
        }
    }

    /// <summary>
    /// The tick of an item in a list where several can be chosen: shown while the list is in
    /// selection mode; a tap ticks or unticks the item if the list lets it be chosen.
    /// </summary>
    public class MultiSelectionView : ContentView
    {
        /// <summary>
        /// Two-way by default, so a tap's toggle is written back to the item's bound property.
        /// </summary>
        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(MultiSelectionView), false, BindingMode.TwoWay);

        public static readonly BindableProperty SelectionDelegateProperty =
            BindableProperty.Create(nameof(SelectionDelegate), typeof(MultiSelectionDelegate), typeof(MultiSelectionView));

        public MultiSelectionView()
        {
            // InputTransparent, so a touch reaches this view's tap recognizer instead of the check
            // box. The tick then changes only through OnTapped, where CanSelect is asked first.
            var tick = new CheckBox { InputTransparent = true };
            tick.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(IsSelected), source: this));
            Content = tick;
            // Shown only while the delegate reports that selection is active.
            SetBinding(IsVisibleProperty, new Binding("SelectionDelegate.IsSelectionActive", source: this));
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(OnTapped) });
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public MultiSelectionDelegate SelectionDelegate
        {
            get => (MultiSelectionDelegate)GetValue(SelectionDelegateProperty);
            set => SetValue(SelectionDelegateProperty, value);
        }

        private void OnTapped()
        {
            // The item is the BindingContext. With no delegate, or one that refuses the item, the
            // tap changes nothing and nothing is notified.
            if (SelectionDelegate?.CanSelect(BindingContext) == true)
            {
                IsSelected = !IsSelected;
                // Called after the flip, so a two-way bound item value is already updated when the
                // delegate hears of it.
                SelectionDelegate.NotifySelectionChanged();
            }
        }
    }

    /// <summary>
    /// The round progress of a session or quiz score (Progress from 0 to 1).
    /// </summary>
    public class CircleProgressBar : ContentView
    {
        /// <summary>
        /// Expected between 0 and 1, as ProgressBar takes it; 0.75 fills three quarters.
        /// </summary>
        public static readonly BindableProperty ProgressProperty =
            BindableProperty.Create(nameof(Progress), typeof(float), typeof(CircleProgressBar), 0f);

        public static readonly BindableProperty BarBackgroundColorProperty =
            BindableProperty.Create(nameof(BarBackgroundColor), typeof(Color), typeof(CircleProgressBar), Color.Default);

        public static readonly BindableProperty ProgressStartColorProperty =
            BindableProperty.Create(nameof(ProgressStartColor), typeof(Color), typeof(CircleProgressBar), Color.Default);

        public static readonly BindableProperty ProgressEndColorProperty =
            BindableProperty.Create(nameof(ProgressEndColor), typeof(Color), typeof(CircleProgressBar), Color.Default);

        public static readonly BindableProperty StrokeWidthProperty =
            BindableProperty.Create(nameof(StrokeWidth), typeof(float), typeof(CircleProgressBar), 10f);

        public CircleProgressBar()
        {
            var bar = new ProgressBar();
            bar.SetBinding(ProgressBar.ProgressProperty, new Binding(nameof(Progress), source: this));
            bar.SetBinding(ProgressBar.ProgressColorProperty, new Binding(nameof(ProgressEndColor), source: this));
            bar.SetBinding(BackgroundColorProperty, new Binding(nameof(BarBackgroundColor), source: this));
            Content = bar;
        }

        public float Progress
        {
            get => (float)GetValue(ProgressProperty);
            set => SetValue(ProgressProperty, value);
        }

        public Color BarBackgroundColor
        {
            get => (Color)GetValue(BarBackgroundColorProperty);
            set => SetValue(BarBackgroundColorProperty, value);
        }

        public Color ProgressStartColor
        {
            get => (Color)GetValue(ProgressStartColorProperty);
            set => SetValue(ProgressStartColorProperty, value);
        }

        public Color ProgressEndColor
        {
            get => (Color)GetValue(ProgressEndColorProperty);
            set => SetValue(ProgressEndColorProperty, value);
        }

        public float StrokeWidth
        {
            get => (float)GetValue(StrokeWidthProperty);
            set => SetValue(StrokeWidthProperty, value);
        }
    }
}
