using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using Prism.Common;
using Prism.Navigation;
using Meldaza.Helpers;
using Meldaza.Interfaces;
using Xamarin.Forms;

namespace Meldaza.ViewModels
{
    /// <summary>
    /// Shared cards and notes view model
    /// </summary>
    public class SharedCardOrNoteDetailViewModel : ViewModelBase
    {
        /// <summary>
        /// Pages
        /// </summary>
        public class Page
        {
            /// <summary>
            /// Consructor for Page item
            /// </summary>
            /// <param name="blobImageId">Blob image id</param>
            public Page(string blobImageId)
            {
                BlobImageId = blobImageId;
            }

            /// <summary>
            /// Blob image id
            /// </summary>
            public string BlobImageId { get; set; }
        }

        /// <summary>
        /// Navigation parameters key
        /// </summary>
        public const string CardOrNoteParameter = "CardOrNote";

        /// <summary>
        /// View model constructor
        /// </summary>
        /// <param name="navigationService">Injected navigation service</param>
        public SharedCardOrNoteDetailViewModel(INavigationService navigationService) : base(navigationService)
        {

        }

        bool _isNoteWorkflow;
        /// <summary>
        /// Is note workflow flag
        /// </summary>
        public bool IsNoteWorkflow
        {
            get => _isNoteWorkflow; private set { SetProperty(ref _isNoteWorkflow, value); }
        }

        SharedItemDTO _currentCardOrNote;
        /// <summary>
        /// Current note or card data
        /// </summary>
        public SharedItemDTO CurrentCardOrNote
        {
            get => _currentCardOrNote;
            set { SetProperty(ref _currentCardOrNote, value); }
        }

        ObservableCollection<Page> _pages;
        /// <summary>
        /// Collection of pages
        /// </summary>
        public ObservableCollection<Page> Pages
        {
            get => _pages;
            set { SetProperty(ref _pages, value); }
        }

        Page _currentPage;
        /// <summary>
        /// Current page in collection
        /// </summary>
        public Page CurrentPage
        {
            get => _currentPage;
            set { SetProperty(ref _currentPage, value); }
        }

        bool _isZoomed;
        /// <summary>
        /// Zoom state flag
        /// </summary>
        public bool IsZoomed
        {
            get => _isZoomed;
            set { SetProperty(ref _isZoomed, value); }
        }

        protected override void OnInitialize(INavigationParameters parameters)
        {
            // When the parameter is missing or has a different type, nothing is set and Pages
            // stays null.
            if (parameters.TryGetValue(CardOrNoteParameter, out SharedItemDTO dto))
            {
                if (dto.SharedType == SharedItemType.NoteFolder || dto.SharedType == SharedItemType.CardFolder)
                {
                    CurrentCardOrNote = dto;
                    // Here the flag is true for NoteFolder and false for CardFolder, matching
                    // the Note/Card mapping in the else branch below.
                    IsNoteWorkflow = dto.SharedType == SharedItemType.NoteFolder;
                    // Folder items may carry no image list, so that case falls back to an empty
                    // page collection.
                    if(dto.ListBlobImageId != null)
                        Pages = new ObservableCollection<Page>(from img in dto.ListBlobImageId select new Page(img));
                    else
                        Pages = new ObservableCollection<Page>();
                }
                else
                {
                    CurrentCardOrNote = dto;
                    IsNoteWorkflow = dto.SharedType == SharedItemType.Note;
                    // This branch assumes ListBlobImageId is not null; a null list throws.
                    Pages = new ObservableCollection<Page>(from img in dto.ListBlobImageId select new Page(img));
                }
            }
        }

        protected override bool SynchronizationRequired => true;

        protected override async Task<bool> OnSynchronizeAsync(INavigationParameters parameters, System.Threading.CancellationToken cancellationToken)
        {
            if (parameters.TryGetValue(CardOrNoteParameter, out SharedItemDTO dto))
            {
                // Folder shares are synchronized through the zip path, and that call's result is
                // returned.
                if(dto.SharedType == SharedItemType.NoteFolder || dto.SharedType == SharedItemType.CardFolder)
                {
                    return await SynchronisationService.SynchronisationZipSharedWithMePagesViewAsync(dto, cancellationToken);
                }else
                return await SynchronisationService.SynchronisationSharedWithMePagesViewAsync(
                    dto.SharedType == SharedItemType.Note ? SharedItemType.Note : SharedItemType.Card,
                    dto.Id, cancellationToken);
            }

            // Also reached when the parameter is missing, so synchronization then reports success
            // without doing anything.
            return await Task.FromResult(true);
        }
    }
}
