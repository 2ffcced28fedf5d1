/*
 * Builds the flashcard quiz result page entirely in code, in a three-row grid inside a scroll
 * view. Converters map Score.FolderQuizScore to a title, a chart value and which emoji image
 * shows. The page holds confetti, a close button, a score card with a circular progress bar and
 * answer summary, and action buttons. Static helpers turn platform- or screen-size-dependent
 * strings into typed values and fetch app resources and translation bindings.
 */
using System;
using System.Globalization;
using Particle.Forms;
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
  public partial class FlashcardQuizResultPage : ContentPageBase
  {
    private void InitializeComponent()
    {
      this.SetDynamicResource(UXDivers.Grial.Effects.BackgroundGradientProperty, "PageBackgroundGradient");

      var percentageToChartConverter = new PercentageToChartConverter();
      Resources.Add("PercentageToChartConverter", percentageToChartConverter);

      var quizScoreTitleConverter = new QuizScoreConverter<string>
      {
        ResxKeys = true,
        LessThan25 = "FlashcardQuizResultPageGoodStart",
        Between25and50 = "FlashcardQuizResultPageGreatWork",
        Between50and75 = "FlashcardQuizResultPageExcellent",
        MoreThan75 = "FlashcardQuizResultPageYouRock"
      };
      Resources.Add("QuizScoreTitleConverter", quizScoreTitleConverter);

      var clapVisibilityConverter = new QuizScoreConverter<bool>
      {
        LessThan25 = false,
        Between25and50 = true,
        Between50and75 = true,
        MoreThan75 = false
      };
      Resources.Add("ClapVisibilityConverter", clapVisibilityConverter);

      var sunglassesVisibilityConverter = new QuizScoreConverter<bool>
      {
        LessThan25 = false,
        Between25and50 = false,
        Between50and75 = true,
        MoreThan75 = false
      };
      Resources.Add("SunglassesVisibilityConverter", sunglassesVisibilityConverter);

      var rockVisibilityConverter = new QuizScoreConverter<bool>
      {
        LessThan25 = false,
        Between25and50 = false,
        Between50and75 = false,
        MoreThan75 = true
      };
      Resources.Add("RockVisibilityConverter", rockVisibilityConverter);

      var scrollView = new ScrollView { VerticalScrollBarVisibility = ScrollBarVisibility.Never };
      scrollView.SetValue(UXDivers.Grial.Effects.ShadowProperty, false);

      MainGrid = new Grid();
      MainGrid.SetValue(UXDivers.Grial.Effects.ApplyIOSSafeAreaAsPaddingProperty, IOSSafeArea.All);
      MainGrid.Padding = new Thickness(25, 0, 25, 0);
      MainGrid.RowSpacing = PlatformValue(20d, 18d);
      MainGrid.RowDefinitions = (RowDefinitionCollection)new RowDefinitionCollectionTypeConverter()
        .ConvertFromInvariantString(ScreenSizeValue("80,*,Auto", "100,*,Auto", "120,*,Auto"));

      // Confetti
      particleView = new ParticleView();
      Grid.SetRowSpan(particleView, 3);
      particleView.SetValue(ParticleView.IsActiveProperty, true);
      particleView.SetBinding(ParticleView.IsRunningProperty,
        new Binding("NotCompleted", converter: AppResource<IValueConverter>("NegateBooleanConverter")));
      particleView.SetValue(ParticleView.HasFallingParticlesProperty, true);
      particleView.SetValue(ParticleView.FallingParticlesPerSecondProperty, 20f);
      particleView.VerticalOptions = LayoutOptions.FillAndExpand;
      particleView.HorizontalOptions = LayoutOptions.FillAndExpand;
      MainGrid.Children.Add(particleView);

      // Close button
      var closeButton = new Grid();
      closeButton.Margin = Device.RuntimePlatform == Device.Android ? new Thickness(0, 10, 0, 0) : default(Thickness);
      closeButton.SetValue(UXDivers.Grial.Effects.ApplyIOSSafeAreaAsPaddingProperty, IOSSafeArea.All);
      closeButton.HeightRequest = 26;
      closeButton.WidthRequest = 26;
      closeButton.VerticalOptions = LayoutOptions.Start;
      closeButton.HorizontalOptions = LayoutOptions.End;
      var closeTap = new TapGestureRecognizer();
      closeTap.SetBinding(TapGestureRecognizer.CommandProperty, "CloseCommand");
      closeButton.GestureRecognizers.Add(closeTap);

      var closeBackground = new BoxView { CornerRadius = new CornerRadius(13) };
      closeBackground.SetDynamicResource(VisualElement.BackgroundColorProperty, "TranslucidWhite40");
      closeButton.Children.Add(closeBackground);

      var closeIcon = new Label
      {
        HorizontalOptions = LayoutOptions.Center,
        VerticalOptions = LayoutOptions.Center,
        FontSize = 14,
        Style = AppResource<Style>("FontIcon"),
        Text = "\uE912"
      };
      closeIcon.SetDynamicResource(Label.TextColorProperty, "CloseBlueColor");
      closeButton.Children.Add(closeIcon);
      MainGrid.Children.Add(closeButton);

      // Card shadow behind the score card
      var backgroundCard = new CardView();
      backgroundCard.Margin = new Thickness(5, 0, 5, -8);
      Grid.SetRow(backgroundCard, 1);
      backgroundCard.SetValue(CardView.CornerRadiusProperty, new CornerRadius(20));
      backgroundCard.VerticalOptions = LayoutOptions.FillAndExpand;
      backgroundCard.Opacity = 0.8;
      MainGrid.Children.Add(backgroundCard);

      // Title and emoji
      var resultRow = new StackLayout
      {
        Margin = new Thickness(0, 20, 0, 0),
        Spacing = 10,
        Orientation = StackOrientation.Horizontal,
        HorizontalOptions = LayoutOptions.Center,
        VerticalOptions = LayoutOptions.End,
        Padding = new Thickness(0, 0, 0, 20)
      };
      var resultTitle = new Label();
      resultTitle.SetBinding(Label.TextProperty, new Binding("Score.FolderQuizScore", converter: quizScoreTitleConverter));
      resultTitle.Style = AppResource<Style>("ResultTitleLabelStyle");
      resultTitle.VerticalOptions = LayoutOptions.Center;
      resultTitle.SetDynamicResource(Label.TextColorProperty, "OverImageTextColor");
      resultRow.Children.Add(resultTitle);
      resultRow.Children.Add(CreateScoreImage("Clap.png", clapVisibilityConverter));
      resultRow.Children.Add(CreateScoreImage("Sunglasses.png", sunglassesVisibilityConverter));
      resultRow.Children.Add(CreateScoreImage("Rock.png", rockVisibilityConverter));
      MainGrid.Children.Add(resultRow);

      // Score card
      card = new CardView();
      Grid.SetRow(card, 1);
      card.SetValue(CardView.CornerRadiusProperty, new CornerRadius(20));
      card.Padding = new Thickness(25, 0, 25, 0);
      card.VerticalOptions = LayoutOptions.FillAndExpand;

      var cardContent = new Grid { VerticalOptions = LayoutOptions.Center };
      cardContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
      cardContent.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

      GridPercentageScoreTitle = new Grid { RowSpacing = 0 };
      Grid.SetRow(GridPercentageScoreTitle, 0);
      GridPercentageScoreTitle.Padding = ToThickness(ScreenSizeValue("0", "0", "0,0,0,20"));

      ProgressBar = new CircleProgressBar();
      ProgressBar.SetBinding(CircleProgressBar.ProgressProperty, new Binding("Score.FolderQuizScore", converter: percentageToChartConverter));
      ProgressBar.SetDynamicResource(CircleProgressBar.BarBackgroundColorProperty, "ProgressControlBgColor");
      ProgressBar.SetDynamicResource(CircleProgressBar.ProgressEndColorProperty, "ProgressControlColor");
      ProgressBar.SetDynamicResource(CircleProgressBar.ProgressStartColorProperty, "ProgressControlColor");
      ProgressBar.Rotation = 180;
      ProgressBar.HeightRequest = ToDouble(ScreenSizeValue("200", "260", "280"));
      ProgressBar.WidthRequest = ToDouble(ScreenSizeValue("200", "260", "280"));
      ProgressBar.VerticalOptions = LayoutOptions.CenterAndExpand;
      ProgressBar.HorizontalOptions = LayoutOptions.CenterAndExpand;
      ProgressBar.StrokeWidth = ToFloat(ScreenSizeValue("30", "40", "60"));
      GridPercentageScoreTitle.Children.Add(ProgressBar);

      ScoreStackLayout = new StackLayout
      {
        HorizontalOptions = LayoutOptions.CenterAndExpand,
        VerticalOptions = LayoutOptions.Center
      };
      ScoreStackLayout.TranslationY = ToDouble(PlatformValue(ScreenSizeValue("0", "0", "5"), ScreenSizeValue("0", "0", "0")));

      LabelPercentageScoreTitle = new Label();
      LabelPercentageScoreTitle.SetBinding(Label.TextProperty, Translate("FlashCardStudySessionScore"));
      LabelPercentageScoreTitle.FontSize = AppResource<double>("BadgeFontSize");
      LabelPercentageScoreTitle.HorizontalOptions = LayoutOptions.Center;
      LabelPercentageScoreTitle.Style = AppResource<Style>("LabelBoldStyle");
      LabelPercentageScoreTitle.SetDynamicResource(Label.TextColorProperty, "AccentColor");
      LabelPercentageScoreTitle.VerticalOptions = PlatformValue(LayoutOptions.Center, LayoutOptions.Start);
      LabelPercentageScoreTitle.Padding = new Thickness(0);
      LabelPercentageScoreTitle.VerticalTextAlignment = TextAlignment.Center;
      ScoreStackLayout.Children.Add(LabelPercentageScoreTitle);

      LabelPercentageScore = new Label();
      LabelPercentageScore.SetBinding(Label.TextProperty, new Binding("Score.FolderQuizScore", stringFormat: "{0}%"));
      LabelPercentageScore.HorizontalOptions = LayoutOptions.Center;
      LabelPercentageScore.VerticalOptions = PlatformValue(LayoutOptions.Center, LayoutOptions.Start);
      LabelPercentageScore.VerticalTextAlignment = PlatformValue(TextAlignment.Center, TextAlignment.Start);
      LabelPercentageScore.Style = AppResource<Style>("LabelBoldStyle");
      LabelPercentageScore.SetDynamicResource(Label.TextColorProperty, "AccentColor");
      LabelPercentageScore.FontSize = ToDouble(ScreenSizeValue("40", "50", "50"));
      ScoreStackLayout.Children.Add(LabelPercentageScore);

      GridPercentageScoreTitle.Children.Add(ScoreStackLayout);
      cardContent.Children.Add(GridPercentageScoreTitle);

      // Answers summary
      var summary = new StackLayout
      {
        HorizontalOptions = LayoutOptions.CenterAndExpand,
        WidthRequest = 180,
        VerticalOptions = LayoutOptions.Center
      };
      Grid.SetRow(summary, 1);

      var foundLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
      var foundSpan = new Span();
      foundSpan.SetBinding(Span.TextProperty, Translate("FlashCardStudySessionFound"));
      var goodAnswerSpan = new Span();
      goodAnswerSpan.SetBinding(Span.TextProperty, "Score.GoodAnswerCount");
      goodAnswerSpan.SetDynamicResource(Span.TextColorProperty, "AccentColor");
      goodAnswerSpan.FontSize = AppResource<double>("BadgeFontSize");
      goodAnswerSpan.Style = AppResource<Style>("LabelBoldStyle");
      var foundText = new FormattedString();
      foundText.Spans.Add(foundSpan);
      foundText.Spans.Add(new Span { Text = " " });
      foundText.Spans.Add(goodAnswerSpan);
      foundLabel.FormattedText = foundText;
      summary.Children.Add(foundLabel);

      var correctLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
      correctLabel.SetDynamicResource(Label.TextColorProperty, "AccentColor");
      correctLabel.FontSize = AppResource<double>("BadgeFontSize");
      correctLabel.Style = AppResource<Style>("LabelBoldStyle");
      correctLabel.SetBinding(Label.TextProperty, Translate("FlashCardStudySessionCorrectNumber"));
      correctLabel.Triggers.Add(CreateSingleAnswerTrigger("0"));
      correctLabel.Triggers.Add(CreateSingleAnswerTrigger("1"));
      summary.Children.Add(correctLabel);

      var totalLabel = new Label { HorizontalTextAlignment = TextAlignment.Center };
      totalLabel.SetBinding(Label.TextProperty,
        new Binding("Score.TotalFolderCount", stringFormat: Resx.AppResources.FlashCardStudySessionCorrectAnswers));
      summary.Children.Add(totalLabel);

      cardContent.Children.Add(summary);
      card.Children.Add(cardContent);
      MainGrid.Children.Add(card);

      // Buttons
      var buttons = new StackLayout
      {
        VerticalOptions = LayoutOptions.End,
        Padding = new Thickness(14, 10),
        Spacing = 16
      };
      Grid.SetRow(buttons, 2);

      var improveScoreButton = new ButtonIconView();
      improveScoreButton.SetBinding(ButtonIconView.TextProperty, Translate("FlashcardQuizResultPageImproveScore"));
      improveScoreButton.SetValue(ButtonIconView.TextAlignmentProperty, LayoutOptions.Center);
      improveScoreButton.SetBinding(ButtonIconView.CommandProperty, "ImproveScoreCommand");
      improveScoreButton.Style = AppResource<Style>("ButtonIconDisabledStyle");
      improveScoreButton.SetDynamicResource(CardView.BackgroundColorProperty, "TranslucidWhite20");
      improveScoreButton.SetBinding(VisualElement.IsVisibleProperty, "NotCompleted");
      improveScoreButton.HeightRequest = PlatformValue(50d, 30d);
      buttons.Children.Add(improveScoreButton);

      var restartButton = new ButtonIconView();
      restartButton.SetBinding(ButtonIconView.TextProperty, Translate("FlashcardQuizResultPageIStartOver"));
      restartButton.SetValue(ButtonIconView.TextAlignmentProperty, LayoutOptions.Center);
      restartButton.SetBinding(ButtonIconView.CommandProperty, "RestartCommand");
      restartButton.Style = AppResource<Style>("ButtonIconDisabledStyle");
      restartButton.SetDynamicResource(CardView.BackgroundColorProperty, "TranslucidWhite20");
      restartButton.SetValue(ButtonIconView.IconProperty, "\uE934");
      restartButton.HeightRequest = PlatformValue(50d, 30d);
      buttons.Children.Add(restartButton);

      MainGrid.Children.Add(buttons);

      scrollView.Content = MainGrid;
      Content = scrollView;
    }

    private static Image CreateScoreImage(string source, IValueConverter visibilityConverter)
    {
      var image = new Image { Source = ImageSource.FromFile(source) };
      image.SetBinding(VisualElement.IsVisibleProperty, new Binding("Score.FolderQuizScore", converter: visibilityConverter));
      return image;
    }

    /// <summary>
    /// When GoodAnswerCount equals the given string, the trigger swaps the label text for the
    /// single-answer translation, so two triggers cover 0 and 1.
    /// </summary>
    private static DataTrigger CreateSingleAnswerTrigger(string goodAnswerCount)
    {
      var trigger = new DataTrigger(typeof(Label))
      {
        Binding = new Binding("Score.GoodAnswerCount"),
        Value = goodAnswerCount
      };
      trigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = Translate("SingleAnswerFlashCardRevision") });
      return trigger;
    }

    private static T AppResource<T>(string key)
    {
      return (T)Application.Current.Resources[key];
    }

    private static BindingBase Translate(string key)
    {
      return ((IMarkupExtension<Binding>)new TranslateExtension { Key = key }).ProvideValue(null);
    }

    private static string ScreenSizeValue(string small, string medium, string big)
    {
      var extension = new ThreeScreenSizeDependentValueExtension
      {
        SmallValue = small,
        MediumValue = medium,
        BigValue = big
      };
      return Convert.ToString(((IMarkupExtension<object>)extension).ProvideValue(null), CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Every platform other than iOS, not just Android, gets the second argument.
    /// </summary>
    private static T PlatformValue<T>(T iOS, T android)
    {
      return Device.RuntimePlatform == Device.iOS ? iOS : android;
    }

    private static double ToDouble(string value)
    {
      return double.Parse(value, CultureInfo.InvariantCulture);
    }

    private static float ToFloat(string value)
    {
      return float.Parse(value, CultureInfo.InvariantCulture);
    }

    private static Thickness ToThickness(string value)
    {
      return (Thickness)new ThicknessTypeConverter().ConvertFromInvariantString(value);
    }
  }
}
