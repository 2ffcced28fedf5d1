/*
 * Presents note pages and card pages to view models as one page type, and gives notes and cards a
 * common service interface through two adapters. Each adapter forwards a call to its own shared
 * service. On the way in, GetDtos unwraps CardOrNotePage objects back to their DTOs. On the way
 * out, GetUnified wraps the returned DTOs in new FromNote or FromCard objects. The wrappers hold
 * their DTO by reference, so property setters write straight into the object later handed back to
 * the service. Pages must only be passed back to the adapter of the same kind, because unwrapping
 * casts to that kind's subclass.
 */
using main_shared.Domain.Services;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using main_shared.ModelsDTO.Revision;
using DryIoc;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Essentials;
using Xamarin.Forms;
using Prism.Mvvm;
using sync_shared.Services.OpenAPI.v1;
using System.Linq;

namespace Meldaza.ViewModels
{
    /// <summary>
    /// Abstract page view model shared by notes and cards. The data properties are abstract and
    /// read and write the wrapped DTO. Selection and drag state lives only in fields of this
    /// wrapper. Every service round trip wraps the returned DTOs in new objects, so that state
    /// starts again at false afterwards.
    /// </summary>
    public abstract class CardOrNotePage : BindableBase
    {
        /// <summary>
        /// Wraps a NotePageDTO. IsNote is always true, and CardOrNoteId reads and writes the DTO's
        /// NoteId.
        /// </summary>
        public class FromNote : CardOrNotePage
        {
            public FromNote(NotePageDTO page)
            {
                Dto = page;
            }
            public NotePageDTO Dto { get; set; }
            public override bool IsNote { get => true; }
            public override string Id { get => Dto.Id; set => Dto.Id = value; }
            public override DateTimeOffset CreationDate { get => Dto.CreationDate; set => Dto.CreationDate = value; }
            public override DateTimeOffset? DeletedDate { get => Dto.DeletedDate; set => Dto.DeletedDate = value; }
            public override DateTimeOffset LastUpdatedDate { get => Dto.LastUpdatedDate; set => Dto.LastUpdatedDate = value; }
            /// <summary>
            /// SortOrder and BlobImageId raise PropertyChanged only when the value actually
            /// changes. The other setters write to the DTO without notifying, so bindings to those
            /// properties do not refresh when they are set.
            /// </summary>
            public override int SortOrder { get => Dto.SortOrder; set { if (Dto.SortOrder != value) { Dto.SortOrder = value; RaisePropertyChanged(); } } }
            public override string BlobImageId { get => Dto.BlobImageId; set { if (Dto.BlobImageId != value) { Dto.BlobImageId = value; RaisePropertyChanged(); } } }
            public override bool LandscapeMode { get => Dto.LandscapeMode; set => Dto.LandscapeMode = value; }
            public override int Height { get => Dto.Height; set => Dto.Height = value; }
            public override int Width { get => Dto.Width; set => Dto.Width = value; }
            public override int PaperId { get => Dto.PaperId; set => Dto.PaperId = value; }
            public override int? PageId { get => Dto.PageId; set => Dto.PageId = value; }
            public override string CardOrNoteId { get => Dto.NoteId; set => Dto.NoteId = value; }
            public override string AlertId { get => Dto.AlertId; set => Dto.AlertId = value; }
            public override string BlobLayerId { get => Dto.BlobLayerId; set => Dto.BlobLayerId = value; }
            public override DateTimeOffset? BlobLayerUpdatedAt { get => Dto.BlobLayerUpdatedAt; set => Dto.BlobLayerUpdatedAt = value; }
        }

        /// <summary>
        /// Mirror of FromNote for a CardPageDTO. IsNote is always false, and CardOrNoteId reads and
        /// writes the DTO's CardId.
        /// </summary>
        public class FromCard : CardOrNotePage
        {
            public FromCard(CardPageDTO page)
            {
                Dto = page;
            }
            public CardPageDTO Dto { get; set; }
            public override bool IsNote { get => false; }
            public override string Id { get => Dto.Id; set => Dto.Id = value; }
            public override DateTimeOffset CreationDate { get => Dto.CreationDate; set => Dto.CreationDate = value; }
            public override DateTimeOffset? DeletedDate { get => Dto.DeletedDate; set => Dto.DeletedDate = value; }
            public override DateTimeOffset LastUpdatedDate { get => Dto.LastUpdatedDate; set => Dto.LastUpdatedDate = value; }
            public override int SortOrder { get => Dto.SortOrder; set { if (Dto.SortOrder != value) { Dto.SortOrder = value; RaisePropertyChanged(); } } }
            public override string BlobImageId { get => Dto.BlobImageId; set { if (Dto.BlobImageId != value) { Dto.BlobImageId = value; RaisePropertyChanged(); } } }
            public override bool LandscapeMode { get => Dto.LandscapeMode; set => Dto.LandscapeMode = value; }
            public override int Height { get => Dto.Height; set => Dto.Height = value; }
            public override int Width { get => Dto.Width; set => Dto.Width = value; }
            public override int PaperId { get => Dto.PaperId; set => Dto.PaperId = value; }
            public override int? PageId { get => Dto.PageId; set => Dto.PageId = value; }
            public override string CardOrNoteId { get => Dto.CardId; set => Dto.CardId = value; }
            public override string AlertId { get => Dto.AlertId; set => Dto.AlertId = value; }
            public override string BlobLayerId { get => Dto.BlobLayerId; set => Dto.BlobLayerId = value; }
            public override DateTimeOffset? BlobLayerUpdatedAt { get => Dto.BlobLayerUpdatedAt; set => Dto.BlobLayerUpdatedAt = value; }
        }

        /// <summary>
        /// BindableBase.SetProperty assigns and raises PropertyChanged only when the new value
        /// differs from the stored one. The same holds for the two drag flags below.
        /// </summary>
        private bool _isSelected;
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        private bool _isBeingDragged;
        public bool IsBeingDragged { 
            get { return _isBeingDragged; }
            set { SetProperty(ref _isBeingDragged, value); }
        }

        private bool _isBeingDraggedOver;
        public bool IsBeingDraggedOver { 
            get { return _isBeingDraggedOver; }
            set { SetProperty(ref _isBeingDraggedOver, value); }
        }

        public abstract string Id { get; set; }

        public abstract DateTimeOffset CreationDate { get; set; }

        /// <summary>
        /// A plain auto-property that raises no change notification and has no backing in the DTO.
        /// </summary>
        public Size ViewSize { get; set; }
        public abstract int SortOrder { get; set; }

        public abstract bool LandscapeMode { get; set; }

        public abstract DateTimeOffset? DeletedDate { get; set; }
        public abstract DateTimeOffset LastUpdatedDate { get; set; }

        public abstract int Height { get; set; }
        public abstract int Width { get; set; }

        public abstract int PaperId { get; set; }
        public abstract int? PageId { get; set; }

        public abstract string CardOrNoteId { get; set; }

        public abstract string AlertId { get; set; }
        public abstract string BlobImageId { get; set; }
        public abstract string BlobLayerId { get; set; }
        public abstract DateTimeOffset? BlobLayerUpdatedAt { get; set; }

        public abstract bool IsNote {  get; }

        /// <summary>
        /// Width of one grid cell for a given column count, with height derived from the width.
        /// Example: a 1080-pixel-wide display at density 3 gives 360 units. With 2 columns this is
        /// 180 - 8 = 172 wide and about 172 × 1.4939 ≈ 256.9 high.
        /// </summary>
        public static Size CalculateViewSize(int columnCount, double imageProportion = 1.493882807469414, double margin = 8)
        {
            DisplayInfo display = DeviceDisplay.MainDisplayInfo;

            // Dividing pixel width by density converts it to device-independent units before
            // splitting it into columns. The arithmetic is in double, so a columnCount of zero
            // yields an infinite width rather than an exception.
            double cellWidth = (display.Width / display.Density / columnCount) - margin;

            return new Size(cellWidth, cellWidth * imageProportion);
        }
    }

    /// <summary>
    /// Implements ICardOrNoteService over ISharedNotesService. It converts NotePageDTO and
    /// NoteBrowsingDTO results into the unified wrapper types.
    /// </summary>
    public class CardOrNoteServiceNoteAdapter : ICardOrNoteService
    {
        private readonly ISharedNotesService _noteService;
        public CardOrNoteServiceNoteAdapter(ISharedNotesService noteService)
        {
            _noteService = noteService;
        }

        public async Task<List<CardOrNotePage>> AddImageToCardOrNote(string pathToImage, string cardOrNoteId)
        {
            var pages = await _noteService.AddImageToNote(pathToImage, cardOrNoteId, false);
            return GetUnified(pages.ToList());
        }

        public async Task<List<CardOrNotePage>> CopyPagesToCardOrNote(List<CardOrNotePage> pages, string destinationNote)
        {
            var pagesDto = await _noteService.CopyPagesToNote(GetDtos(pages), destinationNote);
            return GetUnified(pagesDto.ToList());
        }

        /// <summary>
        /// The service result is read through .Result and copied into a List. The returned task is
        /// therefore already completed when it is handed back. MoveCardsOrNotes and
        /// UpdateCardsOrNotes follow the same pattern.
        /// </summary>
        public Task<List<HomeItemDTO>> DeleteCardsOrNotes(List<HomeItemDTO> itemList)
        {
            return Task.FromResult(_noteService.DeleteNotes(itemList).Result.ToList());
        }

        public async Task<List<CardOrNoteBrowsing>> GetBrowsingList(string folderId)
        {
            var notes = await _noteService.ListOfNoteBrowsingAsync(folderId);
            return GetUnified(notes.ToList());
        }

        public async Task<CardOrNote> GetByIdAsync(string id)
        { 
            // The awaited note is wrapped in CardOrNote.FromNote. Folders are wrapped the same way
            // below with CardOrNoteFolder.FromNote.
            return new CardOrNote.FromNote(await _noteService.GetByIdAsync(id));
        }

        public async Task<CardOrNoteFolder> GetFolderByIdAsync(string id)
        {
            return new CardOrNoteFolder.FromNote(await _noteService.GetFolderByIdAsync(id));
        }

        public Task<bool> IsCardOrNoteScoringInUse()
        {
            return _noteService.IsNoteScoringInUse();
        }

        public Task<bool> IsOneOrMoreCardsOrNoteActive()
        {
            return _noteService.IsOneOrMoreNotesActive();
        }

        public async Task<List<CardOrNotePage>> GetPagesForCardOrNoteAsync(string id)
        {
            var pages = await _noteService.ListOfNotePagesForNoteAsync(id);
            return GetUnified(pages.ToList());
        }

        /// <summary>
        /// True when the folder's preview list has at least one entry. This fetches the whole
        /// preview list through GetPreviewCount to decide.
        /// </summary>
        public async Task<bool> IsFolderContainingMediaAsDescendant(HomeItemDTO folder, HomeItemType kind) =>
            await GetPreviewCount(folder.HomeItemId) > 0;

        public async Task<FolderScoreDTO> GetFolderScore(HomeItemDTO folder)
        {
            // The revision service is resolved from the container on each call rather than
            // injected through the constructor.
            var score = await BlockingBase.GetContainerService().Resolve<ISharedNoteAndCardRevisionService>().GetNoteFolderRevisionScores(folder.HomeItemId);
            // A non-null score whose FinnishedScore, InProgressScore and PendingScore sum to zero
            // is replaced by FolderScoreDTO.MissingScoreFolderScore. For example, 0+0+0 gives the
            // missing marker, while 3+1+0 returns the score as is. A null score is returned
            // unchanged.
            return score != null && score.FinnishedScore + score.InProgressScore + score.PendingScore == 0 ? FolderScoreDTO.MissingScoreFolderScore : score;
        }

        public async Task<int> GetPreviewCount(string folderId)
        {
            var previews = await _noteService.ListOfNotePreviewAsync(folderId);

            //If there are no previews, return 0
            if (previews == null) return 0;
            // Count() enumerates the sequence returned by the service.
            return previews.Count();
        }

        public async Task<List<CardOrNoteBrowsing>> GetPreviewList(string folderId, int range)
        {
            var previews = await _noteService.ListOfNotePreviewAsync(folderId);
            // Unlike GetPreviewCount, a null preview result becomes an empty list here rather than
            // zero or null.
            if (previews == null) return new List<CardOrNoteBrowsing>();
            // Take keeps the first range items in the order the service returned them. For
            // example, with 10 previews and range 4 the first 4 are returned. A range of zero or
            // less gives an empty list, and a range above the count gives all of them.
            var previewsInRandomOrderWithinGivenRange = previews.Take(range);
            return GetUnified(previewsInRandomOrderWithinGivenRange.ToList());
        }

        public Task<List<HomeItemDTO>> MoveCardsOrNotes(List<HomeItemDTO> itemList, string destinationFolderId)
        {
            return Task.FromResult(_noteService.MoveNotes(itemList, destinationFolderId).Result.ToList());
        }

        public async Task<List<CardOrNotePage>> MovePagesToCardOrNote(List<CardOrNotePage> pages, string destinationNote)
        {
            var pagesDto = await _noteService.MovePagesToNote(GetDtos(pages), destinationNote);
            return GetUnified(pagesDto.ToList());
        }

        public Task<bool> RenameCardOrNote(HomeItemDTO itemList, string newTitle)
        {
            return _noteService.UpdateNoteTitle(itemList, newTitle);
        }

        public async Task<List<CardOrNotePage>> ReOrderPagesForCardOrNoteAsync(List<CardOrNotePage> pages)
        {
            var reorderedPages = await _noteService.ListOfReOrderedNotePagesAsync(GetDtos(pages));
            return GetUnified(reorderedPages.ToList());
        }

        public Task<List<HomeItemDTO>> UpdateCardsOrNotes(List<HomeItemDTO> itemList)
        {
            return Task.FromResult(_noteService.UpdateNotes(itemList).Result.ToList());
        }


        /// <summary>
        /// Wraps each browsing DTO in CardOrNoteBrowsing.FromNote. A null input returns null rather
        /// than an empty list.
        /// </summary>
        private List<CardOrNoteBrowsing> GetUnified(List<NoteBrowsingDTO> notes)
        {
            if (notes == null) return null;
            return notes.Select((p) => new CardOrNoteBrowsing.FromNote(p)).ToList<CardOrNoteBrowsing>();
        }

        /// <summary>
        /// Wraps each page DTO in a new CardOrNotePage.FromNote, so the list is made of fresh
        /// wrappers with default selection and drag state.
        /// </summary>
        private List<CardOrNotePage> GetUnified(List<NotePageDTO> pages)
        {
            if (pages == null) return null;
            return pages.Select((p) => new CardOrNotePage.FromNote(p)).ToList<CardOrNotePage>();
        }

        /// <summary>
        /// Casts each page to FromNote to reach its DTO. Every element must be a FromNote, because
        /// a FromCard page makes the cast throw InvalidCastException.
        /// </summary>
        private List<NotePageDTO> GetDtos(List<CardOrNotePage> pages)
        {
            if (pages == null) return null;
            return pages.Select((p) => ((CardOrNotePage.FromNote)p).Dto).ToList();
        }

        public async Task<List<CardOrNotePage>> DeletePagesFromCardOrNote(List<CardOrNotePage> pages, string cardOrNoteId)
        {
            var pagesDto = await _noteService.DeletePagesFromNote(GetDtos(pages), cardOrNoteId);

            // When the service returns null, the caller gets back the same list object it passed
            // in.
            if (pagesDto == null)
                return pages;

            // Collects the Ids of the pages the service returned, so the input pages can be
            // matched against them.
            var notes = pagesDto?.Select(p => p.Id).ToList();
            var returnList = new List<CardOrNotePage>();
            // Keeps the input wrappers, in input order, whose Id appears among the returned Ids.
            // For example, inputs A, B, C with returned B and C give B, C. The caller keeps its
            // existing wrapper objects instead of new ones.
            foreach (var page in pages)
            {
                if (notes.Contains(page.Id))
                    returnList.Add(page);
            }

            return returnList;
        }

        public async Task<CardOrNote> GetCardOrNoteForPageByIdAsync(string id)
        {
            // Looks up the note that owns the given page Id and wraps it as a CardOrNote.
            return new CardOrNote.FromNote(await _noteService.GetNoteForPageByIdAsync(id));
        }
    }

    /// <summary>
    /// Same shape as the note adapter, built over ISharedCardsService. Its GetUnified overloads
    /// take IEnumerable, so several methods pass the service result straight through without
    /// ToList.
    /// </summary>
    public class CardOrNoteServiceCardAdapter : ICardOrNoteService
    {
        private readonly ISharedCardsService _cardService;
        public CardOrNoteServiceCardAdapter(ISharedCardsService noteService)
        {
            _cardService = noteService;
        }

        public async Task<List<CardOrNotePage>> AddImageToCardOrNote(string pathToImage, string cardOrNoteId)
        {
            var pages = await _cardService.AddImageToCard(pathToImage, cardOrNoteId, false);
            // The page DTOs from the card service are wrapped as FromCard pages.
            return GetUnified(pages);
        }

        public async Task<List<CardOrNotePage>> CopyPagesToCardOrNote(List<CardOrNotePage> pages, string destinationNote)
        {
            var pagesDto = await _cardService.CopyPagesToCard(GetDtos(pages), destinationNote);
            return GetUnified(pagesDto);
        }

        public Task<List<HomeItemDTO>> DeleteCardsOrNotes(List<HomeItemDTO> itemList)
        {
            // As in the note adapter, the result is obtained through .Result and returned as an
            // already completed task.
            return Task.FromResult(_cardService.DeleteCards(itemList).Result.ToList());
        }

        public async Task<List<CardOrNoteBrowsing>> GetBrowsingList(string folderId)
        {
            var cards = await _cardService.ListOfCardBrowsingAsync(folderId);
            return GetUnified(cards.ToList());
        }

        public async Task<CardOrNote> GetByIdAsync(string id)
        {
            return new CardOrNote.FromCard(await _cardService.GetByIdAsync(id));
        }

        public async Task<CardOrNoteFolder> GetFolderByIdAsync(string id)
        {
            return new CardOrNoteFolder.FromCard(await _cardService.GetFolderByIdAsync(id));
        }

        public Task<bool> IsCardOrNoteScoringInUse()
        {
            return _cardService.IsCardScoringInUse();
        }

        public Task<bool> IsOneOrMoreCardsOrNoteActive()
        {
            return _cardService.IsOneOrMoreCardsActive();
        }

        public async Task<List<CardOrNotePage>> GetPagesForCardOrNoteAsync(string id)
        {
            var pages = await _cardService.ListOfCardPagesForCardAsync(id);
            return GetUnified(pages);
        }

        public async Task<bool> IsFolderContainingMediaAsDescendant(HomeItemDTO folder, HomeItemType kind) =>
            await GetPreviewCount(folder.HomeItemId) > 0;

        public async Task<FolderScoreDTO> GetFolderScore(HomeItemDTO folder)
        {
            // Uses the card-folder scores from the revision service. The zero-sum rule that
            // follows matches GetFolderScore in the note adapter.
            var score = await BlockingBase.GetContainerService().Resolve<ISharedNoteAndCardRevisionService>().GetCardFolderRevisionScores(folder.HomeItemId);
            return score != null && score.FinnishedScore + score.InProgressScore + score.PendingScore == 0 ? FolderScoreDTO.MissingScoreFolderScore : score;
        }

        public async Task<int> GetPreviewCount(string folderId)
        {
            var previews = await _cardService.ListOfCardPreviewAsync(folderId);

            //If there are no previews, return 0
            if (previews == null) return 0;
            // A null preview result counts as zero. Otherwise Count() enumerates the previews.
            return previews.Count();
        }

        public async Task<List<CardOrNoteBrowsing>> GetPreviewList(string folderId, int range)
        {
            var previews = await _cardService.ListOfCardPreviewAsync(folderId);
            if (previews == null) return new List<CardOrNoteBrowsing>();
            // Takes the first range previews in service order. Zero or less gives none, and more
            // than the count gives all.
            var previewsInRandomOrderWithinGivenRange = previews.Take(range);
            return GetUnified(previewsInRandomOrderWithinGivenRange.ToList());
        }

        public Task<List<HomeItemDTO>> MoveCardsOrNotes(List<HomeItemDTO> itemList, string destinationFolderId)
        {
            return Task.FromResult(_cardService.MoveCards(itemList, destinationFolderId).Result.ToList());
        }

        public async Task<List<CardOrNotePage>> MovePagesToCardOrNote(List<CardOrNotePage> pages, string destinationNote)
        {
            var pagesDto = await _cardService.MovePagesToCard(GetDtos(pages), destinationNote);
            return GetUnified(pagesDto.ToList());
        }

        public Task<bool> RenameCardOrNote(HomeItemDTO itemList, string newTitle)
        {
            return _cardService.UpdateCardTitle(itemList, newTitle);
        }

        public async Task<List<CardOrNotePage>> ReOrderPagesForCardOrNoteAsync(List<CardOrNotePage> pages)
        {
            var reorderedPages = await _cardService.ListOfReOrderedCardPagesAsync(GetDtos(pages));
            // Reordered card pages come back as new FromCard wrappers, so any selection or drag
            // state is not carried over.
            return GetUnified(reorderedPages);
        }

        public Task<List<HomeItemDTO>> UpdateCardsOrNotes(List<HomeItemDTO> itemList)
        {
            return Task.FromResult(_cardService.UpdateCards(itemList).Result.ToList());
        }

        private List<CardOrNoteBrowsing> GetUnified(IEnumerable<CardBrowsingDTO> notes)
        {
            if (notes == null) return null;
            return notes.Select((p) => new CardOrNoteBrowsing.FromCard(p)).ToList<CardOrNoteBrowsing>();
        }

        private List<CardOrNotePage> GetUnified(IEnumerable<CardPageDTO> pages)
        {
            if (pages == null) return null;
            // Each card page DTO is wrapped in a new FromCard. A null input returns null.
            return pages.Select((p) => new CardOrNotePage.FromCard(p)).ToList<CardOrNotePage>();
        }

        private List<CardPageDTO> GetDtos(List<CardOrNotePage> pages)
        {
            if (pages == null) return null;
            // Every page must be a FromCard, because a FromNote page makes the cast throw
            // InvalidCastException.
            return pages.Select((p) => ((CardOrNotePage.FromCard)p).Dto).ToList();
        }

        /// <summary>
        /// A null service result returns the caller's own list unchanged. Otherwise only the input
        /// pages whose Id is among the returned Ids are kept, in their original order.
        /// </summary>
        public async Task<List<CardOrNotePage>> DeletePagesFromCardOrNote(List<CardOrNotePage> pages, string cardOrNoteId)
        {
            var pagesDto = await _cardService.DeletePagesFromCard(GetDtos(pages), cardOrNoteId);
            if (pagesDto == null)
                return pages;
            var cards = pagesDto?.Select(p => p.Id).ToList();
            var returnList = new List<CardOrNotePage>();
            foreach (var page in pages)
            {
                if (cards.Contains(page.Id))
                    returnList.Add(page);
            }

            return returnList;
        }

        public async Task<CardOrNote> GetCardOrNoteForPageByIdAsync(string id)
        {
            // Looks up the card that owns the given page Id and wraps it as CardOrNote.FromCard.
            return new CardOrNote.FromCard(await _cardService.GetCardForPageByIdAsync(id));
        }
    }
}
