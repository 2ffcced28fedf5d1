/*
 * Builds the detail page in code: a bound title, page resources, a carousel of pages with a
 * position counter, and a bottom row of command icons.
 */
using System;
using UXDivers.Grial;
using Xamarin.CommunityToolkit.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Meldaza
{
    public partial class CardOrNoteDetailPage : global::Meldaza.ContentPageBase
    {
        /// <summary>
        /// Resources are added before later FindStaticResource lookups read them back, so moving
        /// those lookups earlier could make them throw InvalidOperationException.
        /// </summary>
        private void InitializeComponent()
        {
            object FindStaticResource(string key)
            {
                if (Resources.TryGetValue(key, out var value))
                    return value;
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value;
                throw new InvalidOperationException($"StaticResource not found for key {key}");
            }

            // Title
            SetBinding(TitleProperty, new Binding("CurrentCardOrNote.Title"));
            var titleLabel = new Label();
            titleLabel.SetBinding(Label.TextProperty, new Binding("CurrentCardOrNote.Title"));
            titleLabel.Style = (Xamarin.Forms.Style)FindStaticResource("NavigationTitle");
            titleLabel.LineBreakMode = LineBreakMode.NoWrap;
            titleLabel.MaxLines = 2;
            NavigationPage.SetTitleView(this, titleLabel);

            // Page resources
            var annotationsButtonColorConverter = new BooleanToObjectConverter<Color>
            {
                TrueValue = (Color)FindStaticResource("AccentColor"),
                FalseValue = (Color)FindStaticResource("GrayTextColor")
            };
            Resources.Add("AnnotationsButtonColorConverter", annotationsButtonColorConverter);

            var reminderButtonColorConverter = new BooleanToObjectConverter<Color>
            {
                TrueValue = (Color)FindStaticResource("AccentColor"),
                FalseValue = (Color)FindStaticResource("GrayTextColor")
            };
            Resources.Add("ReminderButtonColorConverter", reminderButtonColorConverter);

            var revisionScoreToToolbarItem = new RevisionScoreToToolbarItem
            {
                FamilyFont = (string)FindStaticResource("IconsFontFamily"),
                Glyph = "\uE908",
                Size = 24
            };
            Resources.Add("RevisionScoreToToolbarItem", revisionScoreToToolbarItem);
            Resources.Add("ColumnDefinitionConverter", new GridColumnDefinitionConverter());

            var carouselLandscape = new DataTemplate();
            var carouselLandscapeLoader = new CarouselItemLoader
            {
                parentValues = new object[] { carouselLandscape, this },
                root = this
            };
            ((IDataTemplate)carouselLandscape).LoadTemplate = carouselLandscapeLoader.LoadDataTemplate;
            Resources.Add("CarouselLandscape", carouselLandscape);

            var carouselPortrait = new DataTemplate();
            var carouselPortraitLoader = new CarouselItemLoader
            {
                parentValues = new object[] { carouselPortrait, this },
                root = this
            };
            ((IDataTemplate)carouselPortrait).LoadTemplate = carouselPortraitLoader.LoadDataTemplate;
            Resources.Add("CarouselPortrait", carouselPortrait);

            var templateSelector = new CardOrNoteDetailOrientationTemplateSelector
            {
                CarouselLandscape = carouselLandscape,
                CarouselPortrait = carouselPortrait
            };
            Resources.Add("TemplateSelector", templateSelector);

            // Toolbar
            var statusToolbarItem = new ToolbarItem();
            statusToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding("OpenStatusCommand"));
            statusToolbarItem.SetBinding(MenuItem.IconImageSourceProperty,
                new Binding("CurrentCardOrNote.RevisionValue", converter: (IValueConverter)FindStaticResource("RevisionScoreToToolbarItem")));
            ToolbarItems.Add(statusToolbarItem);

            // Main grid
            var grid = new Grid
            {
                RowSpacing = 0,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var boxView = new BoxView
            {
                Margin = new Thickness(0, 20, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(boxView, 0);
            boxView.SetDynamicResource(VisualElement.StyleProperty, "Horizontal1ptLineStyle");
            boxView.HeightRequest = 0.5;
            boxView.Color = Color.LightGray;
            grid.Children.Add(boxView);

            // Pages carousel
            var carouselView = new ExtendedCarouselView();
            Grid.SetRow(carouselView, 0);
            carouselView.PositionChanged += cardOrNoteDetailCarouselView_PositionChanged;
            carouselView.Loop = false;
            carouselView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("Pages"));
            carouselView.SetBinding(CarouselView.CurrentItemProperty, new Binding("CurrentPage", BindingMode.TwoWay));
            carouselView.HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
            carouselView.Margin = new Thickness(0);
            carouselView.PeekAreaInsets = new Thickness(0);
            carouselView.VerticalOptions = LayoutOptions.Fill;
            carouselView.HorizontalOptions = LayoutOptions.Fill;
            carouselView.ItemTemplate = (DataTemplate)FindStaticResource("TemplateSelector");
            carouselView.SetValue(CarouselView.ItemsLayoutProperty, new LinearItemsLayout(ItemsLayoutOrientation.Horizontal)
            {
                ItemSpacing = 1,
                SnapPointsAlignment = SnapPointsAlignment.Center,
                SnapPointsType = SnapPointsType.MandatorySingle
            });
            grid.Children.Add(carouselView);

            // Page counter
            var pageCountFrame = new Frame
            {
                IsVisible = true,
                Margin = new Thickness(0, 0, 0, 7),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                CornerRadius = 5,
                BackgroundColor = Color.LightGray,
                BorderColor = Color.Transparent,
                Padding = new Thickness(4),
                HasShadow = false
            };
            Grid.SetRow(pageCountFrame, 0);

            var pageCountLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = new Thickness(0),
                Padding = new Thickness(0)
            };

            var singlePageLabel = new Label();
            singlePageLabel.SetBinding(Label.TextProperty,
                ((IMarkupExtension<Binding>)new TranslateExtension { Key = "SinglePageTextMAJ" }).ProvideValue(null));
            singlePageLabel.HorizontalTextAlignment = TextAlignment.Center;
            singlePageLabel.VerticalOptions = LayoutOptions.Center;
            singlePageLabel.SetDynamicResource(Label.TextColorProperty, "AccentColor");
            singlePageLabel.SetDynamicResource(Label.FontSizeProperty, "BadgeFontSize");
            singlePageLabel.TextTransform = TextTransform.Lowercase;
            pageCountLayout.Children.Add(singlePageLabel);

            var pageCountLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.Center
            };
            pageCountLabel.SetDynamicResource(Label.TextColorProperty, "AccentColor");
            pageCountLabel.SetDynamicResource(Label.FontSizeProperty, "BadgeFontSize");

            var positionSpan = new Span();
            positionSpan.SetBinding(Span.TextProperty, new Binding("Position", stringFormat: "{0}", source: carouselView));
            var separatorSpan = new Span { Text = "/" };
            var totalSpan = new Span();
            totalSpan.SetBinding(Span.TextProperty, new Binding("Pages.Count"));
            pageCountLabel.FormattedText = new FormattedString { Spans = { positionSpan, separatorSpan, totalSpan } };
            pageCountLayout.Children.Add(pageCountLabel);

            pageCountFrame.Content = pageCountLayout;
            grid.Children.Add(pageCountFrame);

            // Bottom action bar
            var cardView = new CardView();
            Grid.SetRow(cardView, 1);
            cardView.VerticalOptions = LayoutOptions.EndAndExpand;
            cardView.SetValue(UXDivers.Grial.Effects.ShadowProperty, true);
            cardView.SetValue(UXDivers.Grial.Effects.ShadowOpacityProperty, Device.RuntimePlatform == Device.Android ? 1.5 : 0.4);
            cardView.SetValue(UXDivers.Grial.Effects.ShadowSizeProperty, Device.RuntimePlatform == Device.Android ? 15d : 5d);
            cardView.SetValue(CardView.PaddingProperty, new Thickness(0, 15, 0, 30));
            cardView.Margin = new Thickness(0);

            var actionsGrid = new Grid { RowSpacing = 0 };
            actionsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            var annotationsColumn = new ColumnDefinition();
            annotationsColumn.SetBinding(ColumnDefinition.WidthProperty,
                new Binding("CurrentPage.BlobLayerId", converter: (IValueConverter)FindStaticResource("ColumnDefinitionConverter")));
            actionsGrid.ColumnDefinitions.Add(annotationsColumn);
            actionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            Label CreateIconLabel(int column, string glyph, string commandPath)
            {
                var label = new Label
                {
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Start,
                    Text = glyph,
                    Style = (Xamarin.Forms.Style)FindStaticResource("FontIconBigger")
                };
                Grid.SetColumn(label, column);
                label.SetValue(TouchEffect.PressedOpacityProperty, 0.6);
                label.SetValue(TouchEffect.AnimationDurationProperty, 250);
                label.SetValue(TouchEffect.PressedScaleProperty, 0.9);
                label.SetBinding(TouchEffect.CommandProperty, new Binding(commandPath));
                return label;
            }

            var normalButtonColorConverter = (IValueConverter)FindStaticResource("NormalButtonColorCoverter");

            var editLabel = CreateIconLabel(0, "\uE918", "EditCommand");
            editLabel.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsNotReadOnlyWorkflow"));
            editLabel.SetBinding(Label.TextColorProperty, new Binding("IsNotReadOnlyWorkflow", converter: normalButtonColorConverter));
            actionsGrid.Children.Add(editLabel);

            var shareLabel = CreateIconLabel(1, "\uE93E", "ShareCommand");
            shareLabel.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsNotReadOnlyWorkflow"));
            shareLabel.SetBinding(Label.TextColorProperty, new Binding("IsNotReadOnlyWorkflow", converter: normalButtonColorConverter));
            actionsGrid.Children.Add(shareLabel);

            var annotationsLabel = CreateIconLabel(2, "\uE907", "AnnotationsCommand");
            annotationsLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("CurrentPage.BlobLayerId", converter: (IValueConverter)FindStaticResource("IsNotEmptyStringConverter")));
            annotationsLabel.SetBinding(Label.TextColorProperty, new Binding("AreAnnotationsActivated", converter: annotationsButtonColorConverter));
            actionsGrid.Children.Add(annotationsLabel);

            var reminderLabel = CreateIconLabel(3, "\uE936", "SetReminderCommand");
            reminderLabel.SetBinding(VisualElement.IsEnabledProperty, new Binding("IsNotReadOnlyWorkflow"));
            reminderLabel.SetBinding(Label.TextColorProperty, new Binding("HasReminder", converter: reminderButtonColorConverter));
            actionsGrid.Children.Add(reminderLabel);

            cardView.Children.Add(actionsGrid);
            grid.Children.Add(cardView);

            // Named elements
            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);
            void Register(string name, Element element)
            {
                nameScope.RegisterName(name, element);
                if (element.StyleId == null)
                    element.StyleId = name;
            }
            Register("Root", this);
            Register("cardOrNoteGrid", grid);
            Register("cardOrNoteBoxView", boxView);
            Register("cardOrNoteDetailCarouselView", carouselView);
            Register("cardOrNoteBottomPageCount", pageCountFrame);
            Register("PositionSpan", positionSpan);
            Register("TotalSpan", totalSpan);
            Register("bottomCardView", cardView);

            Root = this;
            cardOrNoteGrid = grid;
            cardOrNoteBoxView = boxView;
            cardOrNoteDetailCarouselView = carouselView;
            cardOrNoteBottomPageCount = pageCountFrame;
            PositionSpan = positionSpan;
            TotalSpan = totalSpan;
            bottomCardView = cardView;

            Content = grid;
        }
    }
}
