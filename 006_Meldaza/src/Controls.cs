using System.Windows.Input;
using Xamarin.Forms;

namespace Meldaza
{
    /// <summary>
    /// The entry of the sign-in forms: it knows whether its value is wrong or valid (for the
    /// border colour) and runs UnfocusedCommand when the user leaves it.
    /// </summary>
    public class CustomEntry : Entry
    {
        public static readonly BindableProperty HasErrorProperty =
            BindableProperty.Create(nameof(HasError), typeof(bool), typeof(CustomEntry), false);

        public static readonly BindableProperty IsValidProperty =
            BindableProperty.Create(nameof(IsValid), typeof(bool), typeof(CustomEntry), false);

        public static readonly BindableProperty ShowValidBorderColorProperty =
            BindableProperty.Create(nameof(ShowValidBorderColor), typeof(bool), typeof(CustomEntry), false);

        public static readonly BindableProperty UnfocusedCommandProperty =
            BindableProperty.Create(nameof(UnfocusedCommand), typeof(ICommand), typeof(CustomEntry));

        public CustomEntry()
        {
            Unfocused += (s, e) =>
            {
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

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(LoginButtonTemplate), Color.Default);

        public LoginButtonTemplate()
        {
            var button = new Button();
            button.SetBinding(Button.TextProperty, new Binding(nameof(Text), source: this));
            button.SetBinding(Button.ImageSourceProperty, new Binding(nameof(Source), source: this));
            button.SetBinding(Button.CommandProperty, new Binding(nameof(Command), source: this));
            button.SetBinding(Button.TextColorProperty, new Binding(nameof(TextColor), source: this));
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
}
