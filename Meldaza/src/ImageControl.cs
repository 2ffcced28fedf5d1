using System;
using System.IO;
using System.Threading.Tasks;
using DryIoc;
using main_shared.Domain.Services;
using Xamarin.Forms;

namespace Meldaza
{
    /// <summary>
    /// Shows a stored page image: Image is the blob id, Kind tells which local store it is in
    /// (note page, its annotation layer, card, flash card, memo, contact...). The file path comes
    /// from the local image service; ErrorImage stands when there is no file.
    /// </summary>
    public class ImageControl : ContentView
    {
        /// <summary>
        /// Set only by Configure. Until then every lookup yields no path, so ErrorImage is shown.
        /// </summary>
        private static ISharedIOCContainerService _iocContainer;
        private readonly Image _image;
        private int _loadVersion;

        public static readonly BindableProperty KindProperty =
            BindableProperty.Create(nameof(Kind), typeof(ImageKind), typeof(ImageControl), ImageKind.Unknown, propertyChanged: OnSourceChanged);

        public static readonly BindableProperty ImageProperty =
            BindableProperty.Create(nameof(Image), typeof(string), typeof(ImageControl), null, propertyChanged: OnSourceChanged);

        /// <summary>
        /// Only changes the inner image and starts no reload.
        /// </summary>
        public static readonly BindableProperty AspectProperty =
            BindableProperty.Create(nameof(Aspect), typeof(Aspect), typeof(ImageControl), Aspect.AspectFit,
                propertyChanged: (b, o, n) => ((ImageControl)b)._image.Aspect = (Aspect)n);

        public static readonly BindableProperty ErrorImageProperty =
            BindableProperty.Create(nameof(ErrorImage), typeof(string), typeof(ImageControl), null, propertyChanged: OnSourceChanged);

        public ImageControl()
        {
            _image = new Image { Aspect = Aspect.AspectFit };
            Content = _image;
        }

        /// <summary>
        /// Called once at start with the services the images are looked up through.
        /// </summary>
        public static void Configure(ISharedIOCContainerService iocContainer)
        {
            _iocContainer = iocContainer;
        }

        public ImageKind Kind
        {
            get => (ImageKind)GetValue(KindProperty);
            set => SetValue(KindProperty, value);
        }

        public string Image
        {
            get => (string)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public Aspect Aspect
        {
            get => (Aspect)GetValue(AspectProperty);
            set => SetValue(AspectProperty, value);
        }

        public string ErrorImage
        {
            get => (string)GetValue(ErrorImageProperty);
            set => SetValue(ErrorImageProperty, value);
        }

        /// <summary>
        /// The file shown, once found.
        /// </summary>
        public string ImagePath { get; private set; }

        /// <summary>
        /// Kind, Image and ErrorImage all start a lookup. Setting Kind and then Image starts two,
        /// and only the later one is applied.
        /// </summary>
        private static void OnSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ImageControl)bindable).LoadAsync().DoAwait();
        }

        private async Task LoadAsync()
        {
            // Incremented before the await, so any change during the lookup pushes the count past
            // this load's number.
            var version = ++_loadVersion;
            var path = await GetPathAsync(Kind, Image);
            // A later Kind or Image change wins over a slower earlier lookup.
            if (version != _loadVersion)
            {
                return;
            }

            // A path whose file is gone counts as no image, so ErrorImage shows instead. Without
            // an ErrorImage the image is cleared.
            ImagePath = !string.IsNullOrEmpty(path) && File.Exists(path) ? path : null;
            _image.Source = ImagePath != null ? ImageSource.FromFile(ImagePath) : (string.IsNullOrEmpty(ErrorImage) ? null : ImageSource.FromFile(ErrorImage));
        }

        private static Task<string> GetPathAsync(ImageKind kind, string id)
        {
            if (_iocContainer == null || string.IsNullOrEmpty(id))
            {
                return Task.FromResult<string>(null);
            }

            // Resolved on every load from the platform container.
            var images = _iocContainer.PlatformContainer.Resolve<ISharedLocalImageService>();
            switch (kind)
            {
                case ImageKind.CalendarPage: return images.GetCalendarPageImagePath(id);
                // Card and edit card share one store, as do notes and edit note below.
                case ImageKind.IndexCard:
                case ImageKind.EditCard: return images.GetCardPageImagePath(id);
                case ImageKind.IndexCardLayer: return images.GetCardPageLayerPath(id);
                case ImageKind.FlashCard: return images.GetFlashCardPageImagePath(id);
                case ImageKind.FlashCardSession: return images.GetSharedFlashCardPageImagePathForSession(id);
                case ImageKind.Notes:
                case ImageKind.EditNote: return images.GetNotePageImagePath(id);
                case ImageKind.NotesLayer: return images.GetNotePageLayerPath(id);
                case ImageKind.Memos: return images.GetMemoPageImagePath(id);
                case ImageKind.Contact: return images.GetContactPicturePath(id);
                case ImageKind.SharedNotes: return images.GetSharedNotePageImagePath(id);
                case ImageKind.SharedIndexCard: return images.GetSharedCardPageImagePath(id);
                case ImageKind.SharedFlashcard: return images.GetSharedFlashCardPageImagePath(id);
                case ImageKind.NewsThumbnail: return images.GetNewsThumbnailImagePath(id);
                case ImageKind.SmartMarginEvent: return images.GetSmartMarginEventImagePath(id);
                // Unknown and any unlisted kind give no path, so ErrorImage shows.
                default: return Task.FromResult<string>(null);
            }
        }
    }
}
