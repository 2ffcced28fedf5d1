/*
 * Builds the code-entry page entirely in code. A narrow entry is bound two-way to Code, and a row
 * of digit cells is bound to Digits. Clear, paste, confirm and resend controls and a close icon
 * sit beside them, and a separate completed-state panel holds its own accept button.
 * IsCompleteState and its negation swap the two panels. Data triggers on the bound WorkflowType
 * change the texts and the close icon's visibility. Taps and buttons reach view-model commands by
 * binding path.
 */
using System;
using Prism.Behaviors;
using Meldaza.ViewModels;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivationCodePage : ContentPageBase
    {
        private NoBorderEntry Entry;
        private Label clearValidationCodeButton;
        private Label pasteFromClipboardBtn;

        public ActivationCodePage()
        {
            InitializeComponent();
            this.SetValue(NavigationPage.HasNavigationBarProperty, false);
            this.SetValue(NavigationPage.HasBackButtonProperty, false);

            this.SetValue(UXDivers.Grial.Effects.ApplyIOSSafeAreaAsPaddingProperty, UXDivers.Grial.IOSSafeArea.Top | UXDivers.Grial.IOSSafeArea.Bottom);
        }

        private void InitializeComponent()
        {
            Resources.Add("CurrentDigitColorConverter", new UXDivers.Grial.BooleanToObjectConverter<Color>
            {
                TrueValue = (Color)GetStaticResource("AccentColor"),
                FalseValue = Color.Transparent
            });

            var rootGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(20, 0, 20, 20)
            };

            var codeGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = 100 },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = 25 },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            codeGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsCompleteState", converter: (IValueConverter)GetStaticResource("NegateBooleanConverter")));

            // Title
            var titleLabel = new Label
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = (double)GetStaticResource("BadgeSize"),
                FontFamily = "AxiformaBold"
            };
            titleLabel.SetDynamicResource(Label.TextColorProperty, "BaseTextColor");
            titleLabel.SetBinding(Label.TextProperty, Translate("ActivationCodePageAlmostThere"));
            titleLabel.Triggers.Add(CreateWorkflowTrigger(typeof(Label), WorkflowType.BackupEmail, Label.TextProperty, Translate("ActivationCodePageBackupEmailEnterCode")));
            titleLabel.Triggers.Add(CreateWorkflowTrigger(typeof(Label), WorkflowType.DeleteAccount, Label.TextProperty, Translate("DeleteAccount")));
            codeGrid.Children.Add(titleLabel);

            // Description with the e-mail address the code was sent to
            var descriptionLabel = new Label
            {
                Padding = new Thickness(1, 10, 1, 40),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = (double)GetStaticResource("BadgeFontSize"),
                FormattedText = CreateCodeSentText("ActivationCodePagePasteVerification")
            };
            Grid.SetRow(descriptionLabel, 1);
            descriptionLabel.Triggers.Add(CreateWorkflowTrigger(typeof(Label), WorkflowType.Activation, Label.FormattedTextProperty, CreateCodeSentText("ActivationCodePagePasteVerification")));
            descriptionLabel.Triggers.Add(CreateWorkflowTrigger(typeof(Label), WorkflowType.ChangePassword, Label.FormattedTextProperty, CreateCodeSentText("ActivationCodePagePasteVerification")));
            descriptionLabel.Triggers.Add(CreateWorkflowTrigger(typeof(Label), WorkflowType.Recovery, Label.FormattedTextProperty, CreateCodeSentText("ActivationCodePagePasteVerification")));
            descriptionLabel.Triggers.Add(CreateWorkflowTrigger(typeof(Label), WorkflowType.BackupEmail, Label.FormattedTextProperty, CreateCodeSentText("ActivationCodePageBackupEmailPasteCode")));
            descriptionLabel.Triggers.Add(CreateWorkflowTrigger(typeof(Label), WorkflowType.DeleteAccount, Label.FormattedTextProperty, CreateCodeSentText("ActivationCodePageDeleteAccountDescr")));
            codeGrid.Children.Add(descriptionLabel);

            // Hidden entry that receives the typed code
            Entry = new NoBorderEntry
            {
                WidthRequest = 10,
                Margin = new Thickness(20, 8, 0, 0),
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                FontFamily = "AxiformaRegular"
            };
            Grid.SetRow(Entry, 2);
            Entry.SetBinding(Xamarin.Forms.Entry.TextProperty, new Binding("Code", BindingMode.TwoWay));
            Entry.TextChanged += Entry_TextChanged;
            var unfocusedBehavior = new EventToCommandBehavior { EventName = "Unfocused" };
            unfocusedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "CodeUnfocusedCommand");
            Entry.Behaviors.Add(unfocusedBehavior);
            var focusedBehavior = new EventToCommandBehavior { EventName = "Focused" };
            focusedBehavior.SetBinding(EventToCommandBehavior.CommandProperty, "CodeFocusedCommand");
            Entry.Behaviors.Add(focusedBehavior);
            codeGrid.Children.Add(Entry);

            // Digits of the code
            var digitsLayout = new StackLayout
            {
                Margin = new Thickness(7, 0, 0, 0),
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 5
            };
            Grid.SetRow(digitsLayout, 2);
            digitsLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Digits");
            BindableLayout.SetItemTemplate(digitsLayout, new DataTemplate(LoadDataTemplate));
            codeGrid.Children.Add(digitsLayout);

            // Clear button
            clearValidationCodeButton = new Label
            {
                Margin = new Thickness(15, 0),
                Style = (Style)GetStaticResource("LabelBoldStyle"),
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(clearValidationCodeButton, 3);
            clearValidationCodeButton.SetBinding(VisualElement.IsVisibleProperty, "ClearBtnVisible");
            clearValidationCodeButton.SetBinding(Label.TextProperty, Translate("ActivationCodeClearBtn"));
            clearValidationCodeButton.SetDynamicResource(Label.TextColorProperty, "ScanPageRedColor");
            ApplyTouchFeedback(clearValidationCodeButton);
            AddTapCommand(clearValidationCodeButton, "ClearValidationCodeCommand");
            codeGrid.Children.Add(clearValidationCodeButton);

            // Paste button
            pasteFromClipboardBtn = new Label
            {
                Margin = new Thickness(10, 0),
                Style = (Style)GetStaticResource("LabelBoldStyle"),
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                MaxLines = 2
            };
            Grid.SetRow(pasteFromClipboardBtn, 3);
            pasteFromClipboardBtn.SetBinding(Label.TextProperty, Translate("ActivationCodePasteBtn"));
            var pasteActiveTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("PasteBtnActive"),
                Value = "True"
            };
            pasteActiveTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = GetStaticResource("AccentColor") });
            pasteActiveTrigger.Setters.Add(new Setter { Property = TouchEffect.PressedOpacityProperty, Value = 0.6 });
            pasteActiveTrigger.Setters.Add(new Setter { Property = TouchEffect.AnimationDurationProperty, Value = 250 });
            pasteActiveTrigger.Setters.Add(new Setter { Property = TouchEffect.PressedScaleProperty, Value = 0.9 });
            pasteFromClipboardBtn.Triggers.Add(pasteActiveTrigger);
            var pasteInactiveTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("PasteBtnActive"),
                Value = "False"
            };
            pasteInactiveTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = GetStaticResource("DisabledColor") });
            pasteFromClipboardBtn.Triggers.Add(pasteInactiveTrigger);
            AddTapCommand(pasteFromClipboardBtn, "PasteFromClipboardCommand");
            codeGrid.Children.Add(pasteFromClipboardBtn);

            // Confirm button
            var activateButton = new Button
            {
                VerticalOptions = LayoutOptions.EndAndExpand,
                Margin = new Thickness(0, 25, 0, 10)
            };
            Grid.SetRow(activateButton, 5);
            activateButton.SetBinding(VisualElement.InputTransparentProperty, new Binding("AllSet", converter: (IValueConverter)GetStaticResource("NegateBooleanConverter")));
            activateButton.SetBinding(VisualElement.StyleProperty, new Binding("AllSet", converter: (IValueConverter)GetStaticResource("DisabledButtonConverter")));
            activateButton.SetBinding(Button.CommandProperty, "ActivateAccountCommand");
            activateButton.SetBinding(Button.TextProperty, Translate("CreateBackupEmailPageBackupEmailCode"));
            activateButton.Triggers.Add(CreateWorkflowTrigger(typeof(Button), WorkflowType.DeleteAccount, Button.TextProperty, Translate("ActivationCodePageDeleteAccountButton")));
            codeGrid.Children.Add(activateButton);

            // Resend link
            var resendLabel = new Label
            {
                Style = (Style)GetStaticResource("LabelBoldStyle"),
                HorizontalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(resendLabel, 6);
            resendLabel.SetBinding(Label.TextProperty, Translate("ActivationCodePageBackupEmailResendCode"));
            resendLabel.SetDynamicResource(Label.TextColorProperty, "AccentColor");
            ApplyTouchFeedback(resendLabel);
            AddTapCommand(resendLabel, "ResendActivationCodeCommand");
            codeGrid.Children.Add(resendLabel);

            // Close icon
            var closeLabel = new Label
            {
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Padding = Device.RuntimePlatform == Device.Android ? new Thickness(0, 15, 0, 0) : new Thickness(0),
                Style = (Style)GetStaticResource("FontIcon"),
                Text = "\uE912"
            };
            closeLabel.SetDynamicResource(Label.TextColorProperty, "AccentColor");
            AddTapCommand(closeLabel, "CloseCommand");
            closeLabel.Triggers.Add(CreateWorkflowTrigger(typeof(Label), WorkflowType.DeleteAccount, VisualElement.IsVisibleProperty, false));
            closeLabel.Triggers.Add(CreateWorkflowTrigger(typeof(Label), WorkflowType.Activation, VisualElement.IsVisibleProperty, false));
            codeGrid.Children.Add(closeLabel);

            rootGrid.Children.Add(codeGrid);

            // Completed state
            var completedLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };
            completedLayout.SetBinding(VisualElement.IsVisibleProperty, "IsCompleteState");

            var completedTitleLabel = new Label
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = 24,
                FontFamily = "AxiformaBold"
            };
            completedTitleLabel.SetDynamicResource(Label.TextColorProperty, "BaseTextColor");
            completedTitleLabel.SetBinding(Label.TextProperty, Translate("ActivationCodePageDeleteAccountCompleted"));
            completedLayout.Children.Add(completedTitleLabel);

            var completedDescriptionLabel = new Label
            {
                Margin = new Thickness(0, 30, 0, 0),
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = (double)GetStaticResource("BadgeFontSize")
            };
            completedDescriptionLabel.SetBinding(Label.TextProperty, Translate("ActivationCodePageDeleteAccountCompletedDescr1"));
            completedLayout.Children.Add(completedDescriptionLabel);

            var completedDetailLabel = new Label
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = (double)GetStaticResource("BadgeFontSize")
            };
            completedDetailLabel.SetBinding(Label.TextProperty, Translate("ActivationCodePageDeleteAccountCompletedDescr2"));
            completedLayout.Children.Add(completedDetailLabel);

            var checkMarkImage = new FFImageLoading.Forms.CachedImage
            {
                Margin = new Thickness(0, 30, 0, 0),
                Source = ImageSource.FromFile("CheckMark.png"),
                WidthRequest = 120,
                HeightRequest = 120,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            completedLayout.Children.Add(checkMarkImage);

            var acceptButton = new Button
            {
                Margin = new Thickness(0, 40, 0, 0),
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            acceptButton.SetBinding(VisualElement.StyleProperty, new Binding("AllSet", converter: (IValueConverter)GetStaticResource("DisabledButtonConverter")));
            acceptButton.SetBinding(Button.CommandProperty, "AcceptCommand");
            acceptButton.SetBinding(Button.TextProperty, Translate("StringValidate"));
            completedLayout.Children.Add(acceptButton);

            rootGrid.Children.Add(completedLayout);

            Content = rootGrid;
        }

        /// <summary>
        /// Page resources are checked first, so keys added in InitializeComponent take precedence
        /// over application-wide ones. A key found in neither falls through to the application
        /// dictionary indexer.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Turns a translation key into a binding usable from code, calling ProvideValue with a
        /// null service provider.
        /// </summary>
        private static BindingBase Translate(string key)
        {
            return ((IMarkupExtension<Binding>)new UXDivers.Grial.TranslateExtension { Key = key }).ProvideValue(null);
        }

        /// <summary>
        /// Each call creates new spans, so every trigger gets its own FormattedString, shaped as
        /// the translated text, a space, then Email.
        /// </summary>
        private static FormattedString CreateCodeSentText(string textKey)
        {
            var textSpan = new Span();
            textSpan.SetBinding(Span.TextProperty, Translate(textKey));
            textSpan.SetDynamicResource(Span.TextColorProperty, "GrayTextColor");

            var emailSpan = new Span();
            emailSpan.SetBinding(Span.TextProperty, "Email");
            emailSpan.SetDynamicResource(Span.TextColorProperty, "BaseTextColor");

            var formattedText = new FormattedString();
            formattedText.Spans.Add(textSpan);
            formattedText.Spans.Add(new Span { Text = " " });
            formattedText.Spans.Add(emailSpan);
            return formattedText;
        }

        /// <summary>
        /// While WorkflowType equals the given value, the single setter applies. Otherwise the
        /// property keeps its base value, so the title stays on the almost-there text.
        /// </summary>
        private static DataTrigger CreateWorkflowTrigger(Type targetType, WorkflowType workflowType, BindableProperty property, object value)
        {
            var trigger = new DataTrigger(targetType)
            {
                Binding = new Binding("WorkflowType"),
                Value = workflowType
            };
            trigger.Setters.Add(new Setter { Property = property, Value = value });
            return trigger;
        }

        /// <summary>
        /// Uses the same values as the paste button's active trigger: pressed labels scale to 0.9
        /// and fade to 0.6 opacity over 250.
        /// </summary>
        private static void ApplyTouchFeedback(BindableObject view)
        {
            view.SetValue(TouchEffect.PressedOpacityProperty, 0.6);
            view.SetValue(TouchEffect.AnimationDurationProperty, 250);
            view.SetValue(TouchEffect.PressedScaleProperty, 0.9);
        }

        private static void AddTapCommand(View view, string commandPath)
        {
            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            view.GestureRecognizers.Add(tapGesture);
        }
    }
}
