/*
 * Provides card, card-page and card-folder operations on top of three services resolved from a
 * DryIoc container: lookups, browsing lists, and page reorder, add, copy, move and delete, plus
 * card move, update, rename and delete. Besides the records themselves, the mutations keep derived
 * numbers in step: each card's PagesCount, its pages' 1-based SortOrder, and each folder's
 * CardsCount with its per-revision-state tallies NotRevised, Revised, OnRevised and NotActivated.
 * Every public method catches any exception and returns a failure value: null, false, or the
 * caller's own input list for the batch card methods. Writes are awaited one record at a time, and
 * this class does not undo earlier writes when a later step throws. File sync, reminder and
 * analytics services are resolved from the container only inside the methods that use them.
 */
using DryIoc;
using main_shared.Aggregations;
using main_shared.Domains.Aggregations;
using main_shared.Domain.Services;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using mixpanel_shared.Domain.Services;
using Newtonsoft.Json;
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Services;
using sync_shared.Services.OpenAPI.v1;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace main_shared.Services
{
    /// <summary>
    /// Page order uses SortOrder values 1..n with no gaps, and every method that adds or removes
    /// pages renumbers or appends so that the sequence stays that way. Folder counters are either
    /// adjusted one card at a time (MoveCards) or rebuilt from the folder's full card list (the
    /// other card methods).
    /// </summary>
    public class SharedCardsService : ISharedCardsService
    {
        /// <summary>
        /// Kept after construction because file sync, reminder and analytics services are resolved
        /// from it inside individual methods rather than here.
        /// </summary>
        private readonly IContainer _containerService;

        private readonly ICardPageService _cardPageService;
        private readonly ICardService _cardService;
        private readonly ICardFolderService _cardFolderService;

        /// <summary>
        /// The three core services are resolved once, so they must already be registered when this
        /// object is built; unlike the methods, the constructor has no catch, so a failed resolve
        /// throws to the caller.
        /// </summary>
        public SharedCardsService(IContainer containerService)
        {
            _containerService = containerService;

            _cardPageService = (ICardPageService)_containerService.Resolve<ICardPageService>();
            _cardService = (ICardService)_containerService.Resolve<ICardService>();
            _cardFolderService = (ICardFolderService)_containerService.Resolve<ICardFolderService>();
        }

        /// <summary>
        /// A missing card and a lookup that throws both come back as null, so callers cannot tell
        /// them apart.
        /// </summary>
        public async Task<CardDTO> GetByIdAsync(string cardId)
        {
            try
            {
                var retCard = await _cardService.GetByIdAsync(cardId);
                if (retCard != null)
                {
                    return retCard;
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Two lookups: the page by id, then the card named by the page's CardId. An unknown page,
        /// a page whose CardId is null or empty, or any exception gives null.
        /// </summary>
        public async Task<CardDTO> GetCardForPageByIdAsync(string cardpageId)
        {
            try
            {
                var retCardPage = await _cardPageService.GetByIdAsync(cardpageId);
                if (retCardPage != null)
                {
                    if (string.IsNullOrEmpty(retCardPage.CardId)) return null;
                    return await _cardService.GetByIdAsync(retCardPage.CardId);
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// A folder that carries a DeletedDate is reported as null, the same as an unknown id or a
        /// failed read.
        /// </summary>
        public async Task<CardFolderDTO> GetFolderByIdAsync(string folderId)
        {
            try
            {
                var retCardFolder = await _cardFolderService.GetByIdAsync(folderId);
                if (retCardFolder != null)
                {
                    if (!retCardFolder.DeletedDate.HasValue)
                        return retCardFolder;
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Only tests whether GetAnyRevisedAsync finds a record; the record itself is discarded,
        /// and an exception reports false.
        /// </summary>
        public async Task<bool> IsCardScoringInUse()
        {
            try
            {
                var cardScoring = await _cardService.GetAnyRevisedAsync();
                if (cardScoring != null) return true;
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Same pattern as IsCardScoringInUse, using GetAnyActiveAsync.
        /// </summary>
        public async Task<bool> IsOneOrMoreCardsActive()
        {
            try
            {
                var cards = await _cardService.GetAnyActiveAsync();
                if (cards != null) return true;
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public async Task<IEnumerable<CardPageDTO>> ListOfCardPagesForCardAsync(string cardId)
        {
            try
            {
                var card = await _cardService.GetByIdAsync(cardId);
                if (card == null) return null;
                // includeDeleted mirrors the card's own state: a card with a DeletedDate lists
                // with includeDeleted true, a live card with false.
                var includeDeleted = card.DeletedDate.HasValue;


                // ListOrderedByPageFromParentId is synchronous; ToList materializes its result,
                // and Task.FromResult only wraps that list so it can be awaited.
                var ret = await Task.FromResult(_cardPageService.ListOrderedByPageFromParentId(cardId, includeDeleted: includeDeleted).ToList());
                return ret;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds one entry per card of a folder, each carrying all of the card's ordered pages. A
        /// non-null folderId must name an existing folder or the result is null; a null folderId is
        /// passed unchanged to ListByParentId.
        /// </summary>
        public async Task<IEnumerable<CardBrowsingDTO>> ListOfCardBrowsingAsync(string folderId)
        {
            List<CardBrowsingDTO> cardBrowsing = new List<CardBrowsingDTO>();
            try
            {
                IEnumerable<Card> retCards;
                if (folderId != null)
                {
                    var foldercard = await _cardFolderService.GetByIdAsync(folderId);
                    if (foldercard == null) return null;
                    // Uses the Id of the folder record that was read, not the argument string.
                    retCards = _cardService.ListByParentId(foldercard.Id);
                }
                else
                {
                    retCards = _cardService.ListByParentId(folderId);
                }

                if (retCards != null)
                {
                    foreach (var card in retCards)
                    {
                        var pages = _cardPageService.ListOrderedByPageFromParentId(card.Id);
                        // Cards with no pages are left out, so the result can be shorter than the
                        // folder's card list.
                        if (pages == null || pages.Count() < 1) continue;
                        // PagesCount comes from the stored card field rather than from the pages
                        // just read, so it shows whatever the card record holds even when it
                        // differs from Pages.Count.
                        CardBrowsingDTO newCardBrowsing = new CardBrowsingDTO()
                        {
                            ColorValue = card.ColorValue,
                            CreationDate = card.CreationDate,
                            Id = card.Id,
                            PagesCount = card.PagesCount,
                            Title = card.Title,
                            CardFolderId = card.CardFolderId,
                            Pages = pages.ToList<CardPageDTO>()
                        };
                        cardBrowsing.Add(newCardBrowsing);
                    }
                    // A folder whose card list is empty yields an empty list; a null card list
                    // falls through to the null return below.
                    return await Task.FromResult(cardBrowsing);
                }
            }
            catch (Exception ex)
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Like ListOfCardBrowsingAsync, but each entry holds only the card's first page, and the
        /// folder id must resolve to an existing folder or the result is null.
        /// </summary>
        public async Task<IEnumerable<CardBrowsingDTO>> ListOfCardPreviewAsync(string folderId)
        {
            List<CardBrowsingDTO> cardBrowsing = new List<CardBrowsingDTO>();
            try
            {
                var cardfolder = await _cardFolderService.GetByIdAsync(folderId);
                if (cardfolder == null) return null;
                IEnumerable<Card> retCards = _cardService.ListByParentId(folderId);

                if (retCards != null)
                {
                    foreach (var card in retCards)
                    {
                        var pages = _cardPageService.ListOrderedByPageFromParentId(card.Id);
                        if (pages == null || pages.Count() < 1) continue;
                        var newPage = pages.FirstOrDefault();
                        // BlobLayerId is cleared on the page object placed in the preview; this
                        // method does not pass that change to UpdateAsync.
                        newPage.BlobLayerId = null;
                        CardBrowsingDTO newCardBrowsing = new CardBrowsingDTO()
                        {
                            ColorValue = card.ColorValue,
                            CreationDate = card.CreationDate,
                            Id = card.Id,
                            PagesCount = card.PagesCount,
                            Title = card.Title,
                            CardFolderId = card.CardFolderId,
                            Pages = new List<CardPageDTO>() { newPage }
                        };
                        cardBrowsing.Add(newCardBrowsing);
                    }
                    return await Task.FromResult(cardBrowsing);
                }
            }
            catch (Exception ex)
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Takes only SortOrder from each incoming DTO, writes it onto the stored page and saves
        /// it, one page at a time in input order. Ids that no longer resolve are skipped and are
        /// absent from the result. The numbers are stored as given, so duplicates or gaps in the
        /// input persist. The result is sorted by the new SortOrder: input A with 2 and B with 1
        /// returns B then A.
        /// </summary>
        public async Task<IEnumerable<CardPageDTO>> ListOfReOrderedCardPagesAsync(IEnumerable<CardPageDTO> listCardPage)
        {
            try
            {
                // A null list gives null, while an empty list runs no loop and returns an empty
                // list.
                if (listCardPage == null) return null;
                List<CardPageDTO> updatedList = new List<CardPageDTO>();
                foreach (var cardPage in listCardPage)
                {
                    var retCardPage = await _cardPageService.GetByIdAsync(cardPage.Id);
                    if (retCardPage != null)
                    {
                        retCardPage.SortOrder = cardPage.SortOrder;
                        await _cardPageService.UpdateAsync(retCardPage.Id, retCardPage);
                        updatedList.Add(retCardPage);
                    }
                }
                var ret = await Task.FromResult(updatedList.OrderBy(p => p.SortOrder).ToList());
                return ret;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Appends one page made from an image file to the end of a card. The page's Id and
        /// BlobImageId share one new GUID, and SortOrder is PagesCount + 1: a card with 3 pages
        /// gets the new page at 4, and its PagesCount becomes 4.
        /// </summary>
        public async Task<IEnumerable<CardPageDTO>> AddImageToCard(string pathToImage, string cardId, bool landscape = false)
        {
            try
            {
                // Resolved on each call, inside the try, so a failed resolve returns null.
                var fileSyncOperationService = (IFileSyncOperationService)_containerService.Resolve<IFileSyncOperationService>();
                var card = await _cardService.GetByIdAsync(cardId);
                if (card != null)
                {
                    var fileAggregation = new FileAggregation();
                    var newBlobImageId = Guid.NewGuid().ToString();
                    var cardPage = new CardPage()
                    {
                        Id = newBlobImageId,
                        SortOrder = card.PagesCount + 1,
                        CardId = card.Id,
                        BlobImageId = newBlobImageId,
                        LandscapeMode = landscape,


                    };
                    // The image is copied from the cache into document storage before anything is
                    // recorded. Only when the copy returns a non-empty string are the upload
                    // queued, the page added and the card count raised; otherwise the card is left
                    // untouched and null is returned.
                    if (!string.IsNullOrEmpty(((IFileAggregation)fileAggregation).CopyImageFromCacheToDocument(pathToImage, cardPage.BlobImageId, BlobImageType.CardPage)))
                    {
                        await fileSyncOperationService.AddAsync(cardPage.BlobImageId, CloudOperationType.Upload, BlobImageType.CardPage, 100);
                        await _cardPageService.AddAsync(cardPage);
                        card.PagesCount = card.PagesCount + 1;
                        await _cardService.UpdateAsync(card.Id, card);
                        // The result is the card's full ordered page list, read again after the
                        // update, not just the new page.
                        var ret = await Task.FromResult(_cardPageService.ListOrderedByPageFromParentId(cardId).ToList());
                        return ret;
                    }
                    return null;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
            // Reached when the card id does not resolve.
            return null;
        }

        /// <summary>
        /// Appends copies of the given pages to a card. Each source page is read again by id and
        /// skipped if missing. A copy gets one new GUID for both Id and BlobImageId, and takes
        /// PageId, PaperId, Height, Width and LandscapeMode from the stored page rather than from
        /// the DTO.
        /// </summary>
        public async Task<IEnumerable<CardPageDTO>> CopyPagesToCard(IEnumerable<CardPageDTO> listPages, string cardId)
        {
            try
            {
                var fileSyncOperationService = (IFileSyncOperationService)_containerService.Resolve<IFileSyncOperationService>();
                var card = await _cardService.GetByIdAsync(cardId);
                // The list checks run after the card lookup; a null or empty list returns null
                // without writing anything.
                if (listPages == null) return null;
                if (listPages.Count() == 0) return null;
                if (card != null)
                {
                    // A running counter places the copies in input order: a card with 2 pages
                    // receiving 3 copies gets SortOrder 3, 4 and 5 and ends with PagesCount 5.
                    var cardPageCount = card.PagesCount;
                    IFileAggregation fileAggregation = new FileAggregation();
                    foreach (var page in listPages)
                    {
                        var cardPage = await _cardPageService.GetByIdAsync(page.Id);
                        if (cardPage == null) continue;
                        var newBlobImageId = Guid.NewGuid().ToString();
                        var newCardPage = new CardPage()
                        {
                            Id = newBlobImageId,
                            SortOrder = cardPageCount + 1,
                            CardId = card.Id,
                            PageId = cardPage.PageId,
                            PaperId = cardPage.PaperId,
                            Height = cardPage.Height,
                            Width = cardPage.Width,
                            BlobImageId = newBlobImageId,
                            LandscapeMode = cardPage.LandscapeMode,
                        };
                        // The image file is duplicated under the new blob id. If this returns null
                        // or empty, the page is not added and the counter does not advance, so the
                        // next copy takes that position and no gap is left.
                        var resultImage = fileAggregation.CopyImageFromDocumentToDocument(cardPage.BlobImageId, newCardPage.BlobImageId, BlobImageType.CardPage);
                        if (!string.IsNullOrEmpty(resultImage))
                        {
                            await fileSyncOperationService.AddAsync(newCardPage.BlobImageId, CloudOperationType.Upload, BlobImageType.CardPage, 100);
                            await _cardPageService.AddAsync(newCardPage);
                            cardPageCount = cardPageCount + 1;
                        }

                    }
                    //Save card
                    card.PagesCount = cardPageCount;
                    // The card is saved even when no copy succeeded; PagesCount is then rewritten
                    // with its previous value.
                    await _cardService.UpdateAsync(card.Id, card);
                    var ret = await Task.FromResult(_cardPageService.ListOrderedByPageFromParentId(cardId).ToList());
                    return ret;
                }
            }
            catch (Exception ex)
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Moves pages to the end of a target card, then renumbers each source card. A source card
        /// left with no pages is deleted, and its folder counters are rebuilt. A null or empty
        /// list, or an unknown target, gives null.
        /// </summary>
        public async Task<IEnumerable<CardPageDTO>> MovePagesToCard(IEnumerable<CardPageDTO> listPages, string cardId)
        {
            try
            {

                var card = await _cardService.GetByIdAsync(cardId);
                if (listPages == null) return null;
                if (listPages.Count() == 0) return null;
                if (card != null)
                {
                    // don't if page is same as actual card
                    listPages = listPages.Where(p => p.CardId != card.Id);
                    // The Where filter is lazy and is evaluated again each time listPages is
                    // enumerated. Pages whose DTO already names the target card are dropped; if
                    // none remain, the target's current pages are returned and nothing is written.
                    if(listPages.Count() == 0)
                    {
                        //Get actual carfpage
                        return await Task.FromResult(_cardPageService.ListOrderedByPageFromParentId(cardId).ToList());
                    }
                    
                    // Moved pages are appended with the same running-counter scheme as in
                    // CopyPagesToCard.
                    var cardPageCount = card.PagesCount;
                    foreach (var page in listPages)
                    {
                        // Get prev Card
                        var prevCard = await _cardService.GetByIdAsync(page.CardId);
                        // Set page to new card & Save Page
                        var cardPage = await _cardPageService.GetByIdAsync(page.Id);
                        // The source card comes from the DTO's CardId, while the page itself is
                        // read again from storage. A page id that no longer resolves is not moved
                        // and does not advance the counter, but its source card is still
                        // renumbered below.
                        if (cardPage != null)
                        {

                            cardPage.CardId = card.Id;
                            cardPage.SortOrder = cardPageCount + 1;
                            await _cardPageService.UpdateAsync(cardPage.Id, cardPage);
                            cardPageCount = cardPageCount + 1;
                        }
                        // Get pages of prev Carf & reorder pages
                        if (prevCard != null)
                        {
                            // The source card's remaining pages are renumbered 1..n in their
                            // current order, and PagesCount is set to n. Example: pages at 1, 2
                            // and 3; moving the one at 2 leaves two pages, which become 1 and 2,
                            // with PagesCount 2. This runs once for each moved page, even when
                            // several pages come from the same source card.
                            var pages = _cardPageService.ListOrderedByPageFromParentId(prevCard.Id);
                            if (pages != null && pages.Count() > 0)
                            {
                                var prevCardPageCount = 0;
                                foreach (var prevPage in pages)
                                {
                                    prevPage.SortOrder = prevCardPageCount + 1;
                                    await _cardPageService.UpdateAsync(prevPage.Id, prevPage);
                                    prevCardPageCount = prevCardPageCount + 1;
                                }
                                //Save prev Card
                                prevCard.PagesCount = prevCardPageCount;
                                await _cardService.UpdateAsync(prevCard.Id, prevCard);
                            }
                            else
                            {
                                // A source card with no pages left is deleted, and its folder's
                                // counters are then rebuilt from scratch.
                                await _cardService.DeleteAsync(prevCard.Id);
                                //update Card folder
                                var cardFolder = await _cardFolderService.GetByIdAsync(prevCard.CardFolderId);
                                if (cardFolder != null)
                                {
                                    // All four tallies are reset and recounted over every card
                                    // ListByParentId returns for the folder. Each item is cast
                                    // with as to CardDTO to read RevisionValue, and a value
                                    // outside the four states adds only to CardsCount.
                                    var retCards = _cardService.ListByParentId(cardFolder.Id);
                                    cardFolder.NotRevised = 0;
                                    cardFolder.Revised = 0;
                                    cardFolder.OnRevised = 0;
                                    cardFolder.NotActivated = 0;
                                    foreach (var prevCarditem in retCards)
                                    {
                                        var newCardItem = prevCarditem as CardDTO;
                                        if (newCardItem.RevisionValue == (int)RevisionStateType.NotRevised)
                                        {
                                            cardFolder.NotRevised++;
                                        }
                                        if (newCardItem.RevisionValue == (int)RevisionStateType.Revised)
                                        {
                                            cardFolder.Revised++;
                                        }
                                        if (newCardItem.RevisionValue == (int)RevisionStateType.OnRevised)
                                        {
                                            cardFolder.OnRevised++;
                                        }
                                        if (newCardItem.RevisionValue == (int)RevisionStateType.Inactive)
                                        {
                                            cardFolder.NotActivated++;
                                        }


                                    }
                                    // CardsCount is the number of cards listed; retCards is
                                    // enumerated a second time here.
                                    cardFolder.CardsCount = retCards.Count();
                                    await _cardFolderService.UpdateAsync(cardFolder.Id, cardFolder);
                                }
                            }
                        }
                    }
                    //Save actual Card
                    card.PagesCount = cardPageCount;
                    // The target card is saved once, after the loop, with the final counter.
                    await _cardService.UpdateAsync(card.Id, card);
                    //Get actual carfpage
                    return await Task.FromResult(_cardPageService.ListOrderedByPageFromParentId(cardId).ToList());
                }
            }
            catch (Exception ex)
            {
                return null;
            }
            return null;
        }
        /// <summary>
        /// Removes pages from a card by moving them onto a newly created card that is marked
        /// deleted, then renumbers the card's remaining pages. A null or empty list, or an unknown
        /// card, gives null.
        /// </summary>
        public async Task<IEnumerable<CardPageDTO>> DeletePagesFromCard(IEnumerable<CardPageDTO> listPages, string cardId)
        {
            try
            {
                var sharedReminderService = (ISharedReminderService)_containerService.Resolve<ISharedReminderService>();
                var card = await _cardService.GetByIdAsync(cardId);
                if (listPages == null) return null;
                if (listPages.Count() == 0) return null;
                if (card != null)
                {
                    //create trahs and move pages in order;
                    var cardPageCount = card.PagesCount;
                    // The holding card is built from the source card but gets its own GUID, starts
                    // with zero pages, the NotRevised state and DeletedDate set to now.
                    Card trashCard = new Card(card);
                    trashCard.Id = Guid.NewGuid().ToString();
                    trashCard.PagesCount = 0;
                    trashCard.RevisionValue = (int)RevisionStateType.NotRevised;
                    trashCard.DeletedDate = DateTime.Now;

                    foreach (var page in listPages)
                    {
                        var cardpage = await _cardPageService.GetByIdAsync(page.Id);
                        if (cardpage != null)
                        {
                            cardpage.DeletedDate = DateTime.Now;
                            // Each removed page gets DeletedDate and is appended to the holding
                            // card in input order at 1..k; its reminder is deleted when AlertId is
                            // set.
                            cardpage.SortOrder = trashCard.PagesCount + 1;
                            cardpage.CardId = trashCard.Id;
                            await _cardPageService.UpdateAsync(cardpage.Id, cardpage);
                            if (cardpage.AlertId != null)
                            {
                                await sharedReminderService.DeleteCardPageReminder(cardpage.Id);
                            }
                            cardPageCount = cardPageCount - 1;
                            trashCard.PagesCount = trashCard.PagesCount + 1;
                        }
                    }
                    // The holding card is stored only after the loop so that it carries its final
                    // PagesCount; it is stored even when no page resolved, with PagesCount 0.
                    await _cardService.AddAsync(trashCard);
                    var listPagesNotDeleted = _cardPageService.ListOrderedByPageFromParentId(card.Id);
                    // The remaining pages are renumbered 1..n exactly as in MovePagesToCard, so
                    // removing page 2 of 3 turns 1 and 3 into 1 and 2.
                    if (listPagesNotDeleted != null && listPagesNotDeleted.Count() > 0)
                    {
                        var prevCardPageCount = 0;
                        foreach (var prevPage in listPagesNotDeleted)
                        {
                            prevPage.SortOrder = prevCardPageCount + 1;
                            await _cardPageService.UpdateAsync(prevPage.Id, prevPage);
                            prevCardPageCount = prevCardPageCount + 1;
                        }
                        //Save prev Card
                        card.PagesCount = prevCardPageCount;
                        await _cardService.UpdateAsync(card.Id, card);
                    }
                    else
                    {
                        // A card left with no pages is deleted, and its folder's CardsCount drops
                        // by one; the revision tallies are not touched on this path.
                        await _cardService.DeleteAsync(card.Id);
                        var cardfolder = await _cardFolderService.GetByIdAsync(card.CardFolderId);
                        if (cardfolder != null)
                        {
                            cardfolder.CardsCount = cardfolder.CardsCount - 1;
                            await _cardFolderService.UpdateAsync(cardfolder.Id, cardfolder);
                        }

                    }

                    // Reads the pages again under the original card id after renumbering.
                    return await Task.FromResult(_cardPageService.ListOrderedByPageFromParentId(cardId).ToList());
                }
            }
            catch (Exception ex)
            {
                return null;
            }
            return null;
        }
        /// <summary>
        /// Moves cards, named by HomeItemId, into a folder and adjusts both folders' counters one
        /// card at a time. It returns the items whose card was not found. It returns the whole
        /// input on an exception, when the input is null or empty, or when the target folder does
        /// not exist.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> MoveCards(IEnumerable<HomeItemDTO> listItem, string cardFolderId)
        {

            List<HomeItemDTO> errorList = new List<HomeItemDTO>();
            try
            {
                if (listItem == null) return listItem;
                if (listItem.Count() == 0) return listItem;
                var firstItem = listItem.FirstOrDefault();
                // The source folder is taken from the first item's card only, and every moved card
                // is subtracted from that folder's counts.
                var firstCard = await _cardService.GetByIdAsync(firstItem?.HomeItemId);
                var prevCardFolder = await _cardFolderService.GetByIdAsync(firstCard?.CardFolderId);
                var prevCardCount = prevCardFolder?.CardsCount;
                var cardFolder = await _cardFolderService.GetByIdAsync(cardFolderId);
                if (cardFolder != null)
                {
                    // The target count starts from the stored CardsCount and rises by one for each
                    // moved card; the matching revision tally rises with it.
                    int cardCount = cardFolder.CardsCount;
                    foreach (var item in listItem)
                    {
                        var card = await _cardService.GetByIdAsync(item.HomeItemId);
                        if (card != null)
                        {
                            // A card already in the target folder is skipped: no counts change,
                            // and it is not reported in errorList.
                            if (card.CardFolderId == cardFolderId) continue;
                            //move card to new Folder
                            card.CardFolderId = cardFolderId;
                            await _cardService.UpdateAsync(card.Id, card);
                            cardCount = cardCount + 1;
                            if (card.RevisionValue == (int)RevisionStateType.NotRevised)
                            {
                                cardFolder.NotRevised = cardFolder.NotRevised + 1;
                            }
                            if (card.RevisionValue == (int)RevisionStateType.Revised)
                            {
                                cardFolder.Revised = cardFolder.Revised + 1;
                            }
                            if (card.RevisionValue == (int)RevisionStateType.OnRevised)
                            {
                                cardFolder.OnRevised = cardFolder.OnRevised + 1;
                            }
                            if (card.RevisionValue == (int)RevisionStateType.Inactive)
                            {
                                cardFolder.NotActivated = cardFolder.NotActivated + 1;
                            }
                            // The source tallies and prevCardCount are lowered by the same state
                            // only when a source folder was found.
                            if (prevCardFolder != null)
                            {
                                if (card.RevisionValue == (int)RevisionStateType.NotRevised)
                                {
                                    prevCardFolder.NotRevised = prevCardFolder.NotRevised - 1;
                                }
                                if (card.RevisionValue == (int)RevisionStateType.Revised)
                                {
                                    prevCardFolder.Revised = prevCardFolder.Revised - 1;
                                }
                                if (card.RevisionValue == (int)RevisionStateType.OnRevised)
                                {
                                    prevCardFolder.OnRevised = prevCardFolder.OnRevised - 1;
                                }
                                if (card.RevisionValue == (int)RevisionStateType.Inactive)
                                {
                                    prevCardFolder.NotActivated = prevCardFolder.NotActivated - 1;
                                }

                                prevCardCount = prevCardCount - 1;
                            }
                        }
                        else
                        {
                            errorList.Add(item);
                        }

                    }
                    cardFolder.CardsCount = cardCount;
                    await _cardFolderService.UpdateAsync(cardFolder.Id, cardFolder);
                    // The source folder is saved only when it exists and has a different Id from
                    // the target. prevCardCount.Value is safe to read here because it was taken
                    // from that same non-null folder.
                    if (prevCardFolder != null && prevCardFolder.Id != cardFolder.Id)
                    {
                        prevCardFolder.CardsCount = prevCardCount.Value;
                        await _cardFolderService.UpdateAsync(prevCardFolder.Id, prevCardFolder);
                    }

                    // Tracking happens only when an analytics service is registered, so the move
                    // does not depend on one.
                    if (_containerService.IsRegistered<IAnalyticService>())
                    {
                        IAnalyticService analyticService = _containerService.Resolve<IAnalyticService>();
                        analyticService.TrackItemMove("Index Cards");
                    }
                    // An empty list means every item's card was found.
                    return errorList;
                }
            }
            catch (Exception ex)
            {
                return listItem;
            }

            return listItem;
        }
        /// <summary>
        /// For each item whose card is found, RevisionValue, ColorValue, PagesCount and Title are
        /// overwritten with the item's RevisionStatus, ColorValue, Count and Title. The folder of
        /// the first item's card then has its counters rebuilt. It returns the items whose card was
        /// not found, or the whole input on an exception or on null or empty input.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> UpdateCards(IEnumerable<HomeItemDTO> listItem)
        {
            List<HomeItemDTO> errorList = new List<HomeItemDTO>();
            try
            {
                if (listItem == null) return listItem;
                if (listItem.Count() == 0) return listItem;
                var firstItem = listItem.FirstOrDefault();
                var firstCard = await _cardService.GetByIdAsync(firstItem?.HomeItemId);
                // The folder is read before the updates, but its counters are rebuilt from a fresh
                // card list after them, so the new revision states are counted.
                var prevCardFolder = await _cardFolderService.GetByIdAsync(firstCard?.CardFolderId);
                var prevCardCount = prevCardFolder?.CardsCount;
                foreach (var item in listItem)
                {
                    var card = await _cardService.GetByIdAsync(item.HomeItemId);
                    if (card != null)
                    {
                        card.RevisionValue = item.RevisionStatus;
                        card.ColorValue = item.ColorValue;
                        card.PagesCount = item.Count;
                        card.Title = item.Title;
                        await _cardService.UpdateAsync(card.Id, card);
                    }
                    else
                    {
                        errorList.Add(item);
                    }
                }
                if (prevCardFolder != null)
                {
                    // resum cards
                    var retCards = _cardService.ListByParentId(prevCardFolder.Id);
                    // This is the same full reset and recount as in MovePagesToCard, so CardsCount
                    // becomes the number of cards listed.
                    prevCardFolder.NotRevised = 0;
                    prevCardFolder.Revised = 0;
                    prevCardFolder.OnRevised = 0;
                    prevCardFolder.NotActivated = 0;
                    foreach (var prevCard in retCards)
                    {
                        var newCard = prevCard as CardDTO;
                        if (newCard.RevisionValue == (int)RevisionStateType.NotRevised)
                        {
                            prevCardFolder.NotRevised = prevCardFolder.NotRevised + 1;
                        }
                        if (newCard.RevisionValue == (int)RevisionStateType.Revised)
                        {
                            prevCardFolder.Revised = prevCardFolder.Revised + 1;
                        }
                        if (newCard.RevisionValue == (int)RevisionStateType.OnRevised)
                        {
                            prevCardFolder.OnRevised = prevCardFolder.OnRevised + 1;
                        }
                        if (newCard.RevisionValue == (int)RevisionStateType.Inactive)
                        {
                            prevCardFolder.NotActivated = prevCardFolder.NotActivated + 1;
                        }


                    }

                    prevCardFolder.CardsCount = retCards.Count();
                    await _cardFolderService.UpdateAsync(prevCardFolder.Id, prevCardFolder);
                }

                return errorList;
            }
            catch (Exception ex)
            {
                return listItem;
            }
        }

        /// <summary>
        /// Returns true only after the new title is saved and the rename is tracked. A null item,
        /// an unknown card or an exception gives false. The title is saved before analytics is
        /// resolved, so an exception from resolving or tracking returns false while the new title
        /// stays stored.
        /// </summary>
        public async Task<bool> UpdateCardTitle(HomeItemDTO item, string title)
        {
            try
            {

                if (item != null)
                {

                    var card = await _cardService.GetByIdAsync(item.HomeItemId);
                    if (card != null)
                    {
                        card.Title = title;
                        await _cardService.UpdateAsync(card.Id, card);
                        IAnalyticService analyticService = _containerService.Resolve<IAnalyticService>();
                        analyticService.TrackItemRename("Index Cards");
                        return true;

                    }
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Marks cards deleted instead of removing them. Each page gets DeletedDate and loses its
        /// reminder when AlertId is set, then the card gets DeletedDate and the Inactive state. It
        /// returns the items whose card was not found, or the whole input on an exception or on
        /// null or empty input.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> DeleteCards(IEnumerable<HomeItemDTO> listItem)
        {
            List<HomeItemDTO> errorList = new List<HomeItemDTO>();
            try
            {
                // Resolved before the input checks, inside the try, so a failed resolve returns
                // the input list.
                var sharedReminderService = (ISharedReminderService)_containerService.Resolve<ISharedReminderService>();
                if (listItem == null) return listItem;
                if (listItem.Count() == 0) return listItem;
                var firstItem = listItem.FirstOrDefault();
                var firstCard = await _cardService.GetByIdAsync(firstItem?.HomeItemId);
                var prevCardFolder = await _cardFolderService.GetByIdAsync(firstCard?.CardFolderId);
                var prevCardCount = prevCardFolder?.CardsCount;

                foreach (var item in listItem)
                {
                    var card = await _cardService.GetByIdAsync(item.HomeItemId);
                    if (card != null)
                    {
                        var pages = _cardPageService.ListOrderedByPageFromParentId(card.Id);
                        if (pages != null)
                        {
                            foreach (var page in pages)
                            {
                                page.DeletedDate = DateTime.Now;
                                await _cardPageService.UpdateAsync(page.Id, page);
                                if (page.AlertId != null)
                                {
                                    await  sharedReminderService.DeleteCardPageReminder(page.Id);
                                }
                            }
                        }
                        card.DeletedDate = DateTime.Now;
                        // Setting Inactive means the recount below puts the card under
                        // NotActivated whenever ListByParentId still returns it.
                        card.RevisionValue = (int)RevisionStateType.Inactive;
                        await _cardService.UpdateAsync(card.Id, card);
                    }
                    else
                    {
                        errorList.Add(item);
                    }

                }
                if (prevCardFolder != null)
                {
                    // The folder of the first item's card has its counters rebuilt here, exactly
                    // as in UpdateCards.
                    var retCards = _cardService.ListByParentId(prevCardFolder.Id);
                    prevCardFolder.NotRevised = 0;
                    prevCardFolder.Revised = 0;
                    prevCardFolder.OnRevised = 0;
                    prevCardFolder.NotActivated = 0;
                    foreach (var card in retCards)
                    {
                        var newCard = card as CardDTO;
                        if (newCard.RevisionValue == (int)RevisionStateType.NotRevised)
                        {
                            prevCardFolder.NotRevised = prevCardFolder.NotRevised + 1;
                        }
                        if (newCard.RevisionValue == (int)RevisionStateType.Revised)
                        {
                            prevCardFolder.Revised = prevCardFolder.Revised + 1;
                        }
                        if (newCard.RevisionValue == (int)RevisionStateType.OnRevised)
                        {
                            prevCardFolder.OnRevised = prevCardFolder.OnRevised + 1;
                        }
                        if (newCard.RevisionValue == (int)RevisionStateType.Inactive)
                        {
                            prevCardFolder.NotActivated = prevCardFolder.NotActivated + 1;
                        }
                    }

                    prevCardFolder.CardsCount = retCards.Count();
                    await _cardFolderService.UpdateAsync(prevCardFolder.Id, prevCardFolder);
                }


                return errorList;
            }
            catch (Exception ex)
            {
                return listItem;
            }
        }
    }
};
