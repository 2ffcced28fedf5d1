/*
 * Builds the visual tree for each carousel item in code and keeps fields for the page's named
 * elements. LoadDataTemplate nests a grid inside a scroll view inside a zoom view; the grid stacks
 * the page image, an annotation layer image and search tags. Page-level bindings use the element
 * named "Root", found by searching the name scopes of parentValues. Image identifiers bind to the
 * item's own binding context. Converters are looked up first in the resources of parentValues
 * elements and then in application resources.
 */
using Meldaza.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Meldaza
{
    public partial class CardOrNoteDetailPage : ContentPageBase
    {
        // The named elements InitializeComponent (CardOrNoteDetailPage.InitializeComponent) builds.
        private CardOrNoteDetailPage Root;
        private Grid cardOrNoteGrid;
        private BoxView cardOrNoteBoxView;
        private ExtendedCarouselView cardOrNoteDetailCarouselView;
        private Frame cardOrNoteBottomPageCount;
        private Span PositionSpan;
        private Span TotalSpan;
        private UXDivers.Grial.CardView bottomCardView;

        // The carousel item, portrait and landscape alike (CardOrNoteDetailPage.InitializeComponent).
        private sealed partial class CarouselItemLoader
        {
            /// <summary>
            /// The parent objects searched in array order by FindByName and FindResource; the first
            /// match wins. If this is null, "Root" resolves to null and converters come only from
            /// application resources.
            /// </summary>
            internal object[] parentValues;
            internal CardOrNoteDetailPage root;

            internal object LoadDataTemplate()
            {
                // This local hides the root field and is the source of every page-level binding
                // below.
                var root = FindByName("Root");
                var isIOS = Device.RuntimePlatform == Device.iOS;

                var zoomView = new ZoomView();
                // A fresh scope per call lets each carousel item register the same names without
                // clashing.
                var nameScope = new NameScope();
                NameScope.SetNameScope(zoomView, nameScope);
                ((INameScope)nameScope).RegisterName("cardOrNoteZoomView", zoomView);
                // The name becomes the StyleId only when none is set, so an existing StyleId is
                // kept.
                if (zoomView.StyleId == null)
                {
                    zoomView.StyleId = "cardOrNoteZoomView";
                }

                var imageGrid = new Grid();
                ((INameScope)nameScope).RegisterName("ImageGrid", imageGrid);
                if (imageGrid.StyleId == null)
                {
                    imageGrid.StyleId = "ImageGrid";
                }

                var pageImage = new ImageControl();
                ((INameScope)nameScope).RegisterName("PageImage", pageImage);
                if (pageImage.StyleId == null)
                {
                    pageImage.StyleId = "PageImage";
                }

                // TwoWay lets zoom changes on this view flow back to IsZoomed on the page's
                // binding context as well as from it.
                zoomView.SetBinding(ZoomView.IsZoomedProperty, new Binding("BindingContext.IsZoomed", BindingMode.TwoWay, source: root));
                zoomView.HorizontalOptions = LayoutOptions.Fill;
                zoomView.VerticalOptions = LayoutOptions.Fill;

                var scrollView = new ScrollView
                {
                    VerticalScrollBarVisibility = ScrollBarVisibility.Never
                };

                // The image kind follows IsNoteWorkflow through the converter; if FindResource
                // returns null, the binding has no converter.
                pageImage.SetBinding(ImageControl.KindProperty, new Binding("BindingContext.IsNoteWorkflow", converter: (IValueConverter)FindResource("NoteOrCardImageKindConverter"), source: root));
                // With no source, this binds to the carousel item's binding context, not the
                // page's.
                pageImage.SetBinding(ImageControl.ImageProperty, new Binding("BlobImageId"));
                // Shadow is turned on only on iOS; size 5 and opacity 0.3 apply when it is on.
                pageImage.SetValue(UXDivers.Grial.Effects.ShadowProperty, isIOS);
                pageImage.SetValue(UXDivers.Grial.Effects.ShadowSizeProperty, 5d);
                pageImage.SetValue(UXDivers.Grial.Effects.ShadowOpacityProperty, 0.3d);
                pageImage.SetValue(ImageControl.AspectProperty, Aspect.AspectFit);
                pageImage.HorizontalOptions = LayoutOptions.Center;
                pageImage.VerticalOptions = LayoutOptions.Center;
                // The grid has no rows or columns, so children share one cell in the order added:
                // layer image over page image, tags on top.
                imageGrid.Children.Add(pageImage);

                var layerImage = new ImageControl();
                // Visibility comes from the nearest ancestor whose BindingContext is a
                // CardOrNoteDetailViewModel, not from root as the other bindings do.
                layerImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("AreAnnotationsActivated", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(CardOrNoteDetailViewModel))));
                layerImage.SetBinding(ImageControl.KindProperty, new Binding("BindingContext.IsNoteWorkflow", converter: (IValueConverter)FindResource("NoteOrCardLayerImageKindConverter"), source: root));
                layerImage.SetBinding(ImageControl.ImageProperty, new Binding("BlobLayerId"));
                layerImage.SetValue(UXDivers.Grial.Effects.ShadowProperty, isIOS);
                layerImage.SetValue(UXDivers.Grial.Effects.ShadowSizeProperty, 5d);
                layerImage.SetValue(UXDivers.Grial.Effects.ShadowOpacityProperty, 0.3d);
                imageGrid.Children.Add(layerImage);

                var searchTags = new SearchTagsControl();
                searchTags.SetBinding(SearchTagsControl.TagsProperty, new Binding("BindingContext.CurrentTags", source: root));
                // Tags show only in the search flow and take their content from the page's
                // CurrentTags.
                searchTags.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsSearchFlow", source: root));
                searchTags.RelativeTo = pageImage;
                imageGrid.Children.Add(searchTags);

                scrollView.Content = imageGrid;
                // The zoom view is the item's root element, so zooming scales the whole scroll
                // view with its image grid.
                zoomView.SetValue(ContentView.ContentProperty, scrollView);
                return zoomView;
            }

            private object FindByName(string name)
            {
                if (parentValues == null)
                {
                    return null;
                }

                foreach (var value in parentValues)
                {
                    // Values that are not BindableObjects, or have no name scope, are skipped, not
                    // treated as failures.
                    if (value is BindableObject bindable && NameScope.GetNameScope(bindable) is INameScope scope)
                    {
                        var found = scope.FindByName(name);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }

                return null;
            }

            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var value in parentValues)
                    {
                        if (value is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var resource))
                        {
                            return resource;
                        }
                    }
                }

                // Application resources are checked only when no parent element holds the key;
                // null means the key was found nowhere.
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var applicationResource))
                {
                    return applicationResource;
                }

                return null;
            }
        }
    }
}
