/*
 * Handles flashcard operations for shared code: looking up a card, soft-deleting, moving and
 * batch-updating cards, listing a card's pages, building a folder's deck entry and checking
 * whether any revision has started. Each batch method reads the folder of the first item before
 * its loop, changes and saves cards one at a time through the card service, then rewrites that
 * folder's counters (not-revised, revised, card count and session fields) and saves it. Batch
 * methods return the items whose card could not be found. Null or empty input comes back
 * unchanged, and any exception returns the whole input list. Single-item methods return null or
 * false on failure.
 */
using DryIoc;
using main_shared.Domain.Models;
using main_shared.Domain.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using main_shared.Aggregations;
using main_shared.ModelsDTO;
using mixpanel_shared.Domain.Services;
using sync_shared.Domain.Models;
using sync_shared.Domain.Services;
using sync_shared.Services.OpenAPI.v1;


namespace main_shared.Services
{
    public class SharedFlashCardsService : ISharedFlashCardsService
    {
        /// <summary>
        /// Kept so that services used by a single method (translations, analytics) are resolved at
        /// call time instead of in the constructor.
        /// </summary>
        private readonly IContainer _containerService;
        private readonly IFlashCardService _flashCardService;
        private readonly IFlashCardPageService _flashCardPageService;
        private readonly IFlashCardFolderService _flashCardFolderService;


        /// <summary>
        /// The card, page and folder services are resolved once here, so they must already be
        /// registered in the container when this service is built.
        /// </summary>
        public SharedFlashCardsService(IContainer containerService)
        {
            _containerService = containerService;
            _flashCardPageService = _containerService.Resolve<IFlashCardPageService>();
            _flashCardService = _containerService.Resolve<IFlashCardService>();
            _flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();
        }

        /// <summary>
        /// Returns the stored card through its conversion to FlashCardDTO; a missing card and an
        /// exception during the lookup both give null, so callers cannot tell them apart.
        /// </summary>
        public async Task<FlashCardDTO> GetByIdAsync(string flashcardId)
        {
            try
            {
                FlashCard flashcard = await _flashCardService.GetByIdAsync(flashcardId);
                if (flashcard != null)
                {
                    return flashcard;
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Soft-deletes the given cards and their pages, then recounts the source folder. The
        /// result lists items whose card was not found, so an empty list means every card was
        /// marked.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> DeleteFlashCardAsync(IEnumerable<HomeItemDTO> listItem)
        {
            List<HomeItemDTO> errorList = new List<HomeItemDTO>();
            try
            {
                if (listItem == null)
                    return listItem;

                if (listItem.Count() == 0)
                    return listItem;

                // The source folder comes from the first item's card only; counters are rewritten
                // for this folder alone, even if later cards belong to another one.
                var firstItem = listItem.FirstOrDefault();
                var firstFlashcard = await _flashCardService.GetByIdAsync(firstItem?.HomeItemId);
                var prevFlashCardFolderId = firstFlashcard?.FlashCardFolderId;
                var prevFlashCardFolder = await _flashCardFolderService.GetByIdAsync(prevFlashCardFolderId);
                var prevFlashCardCount = prevFlashCardFolder?.FlashCardsCount;

                foreach (var item in listItem)
                {
                    var flashCard = await _flashCardService.GetByIdAsync(item.HomeItemId);
                    if (flashCard != null)
                    {
                        #region Pages
                        // Each page is stamped with the current time and saved one by one, before
                        // the card itself is marked.
                        var pageItem = _flashCardPageService.ListOrderedByPageFromParentId(flashCard.Id);
                        if (pageItem != null)
                        {
                            foreach (var page in pageItem)
                            {
                                page.DeletedDate = DateTimeOffset.Now;
                                await _flashCardPageService.UpdateAsync(page.Id, page);
                            }
                        }
                        #endregion

                        if (prevFlashCardFolder != null)
                        {
                            // A card in session box 5 counted toward SessionFullyLearnt, so that
                            // count drops by one, never below zero; this check has to run before
                            // the box is reset to 1 further down.
                            if (flashCard.SessionBox == 5)
                            {
                                if (prevFlashCardFolder.SessionFullyLearnt > 0)
                                    prevFlashCardFolder.SessionFullyLearnt -= 1;
                            }
                        }

                        // Deletion is a DeletedDate stamp, not a removal; the card also loses its
                        // revision value and goes back to session box 1 with no sequence and not
                        // viewed.
                        flashCard.DeletedDate = System.DateTimeOffset.Now;
                        //reset revision values
                        flashCard.RevisionValue = 0;
                        //reset sessions
                        flashCard.SessionBox = 1;
                        flashCard.SessionSequence = null;
                        flashCard.SessionViewed = false;
                        await _flashCardService.UpdateAsync(flashCard.Id, flashCard);
                    }
                    else
                    {
                        errorList.Add(item);
                    }
                }
                if (prevFlashCardFolder != null)
                {
                    // Counters are recomputed from the folder's current children rather than
                    // adjusted per card. RevisionValue 0 counts as not revised and 3 as revised;
                    // other values count in neither. Example: children with values 0, 3, 1, 0 give
                    // NotRevised 2, Revised 1 and FlashCardsCount 4.
                    var childItems = _flashCardService.ListByParentId(prevFlashCardFolder.Id);
                    prevFlashCardFolder.NotRevised = 0;
                    prevFlashCardFolder.Revised = 0;
                    foreach (var itemInFolder in childItems)
                    {
                        var flashCardItem = (FlashCardDTO)itemInFolder;
                        if (flashCardItem.RevisionValue == 0)
                        {
                            prevFlashCardFolder.NotRevised++;
                        }
                        if (flashCardItem.RevisionValue == 3)
                        {
                            prevFlashCardFolder.Revised++;
                        }
                    }
                    prevFlashCardFolder.FlashCardsCount = childItems.Count();
                    // Session limits are clamped to the new card count: with 4 cards left,
                    // SessionMaxCard 10 becomes 4 and a SessionCurrentCount of 6 becomes 4. When
                    // no cards remain, the session state is cleared instead.
                    if (prevFlashCardFolder.FlashCardsCount != 0)
                    {
                        if (prevFlashCardFolder.SessionMaxCard > prevFlashCardFolder.FlashCardsCount)
                        {
                            prevFlashCardFolder.SessionMaxCard = prevFlashCardFolder.FlashCardsCount;
                        }
                        if (prevFlashCardFolder.SessionCurrentCount > prevFlashCardFolder.FlashCardsCount)
                        {
                            prevFlashCardFolder.SessionCurrentCount = prevFlashCardFolder.FlashCardsCount;
                        }
                    }
                    else
                    {
                        prevFlashCardFolder.SessionIndex = null;
                        prevFlashCardFolder.SessionMaxCard = 0;
                        prevFlashCardFolder.SessionCurrentCount = 0;
                        prevFlashCardFolder.SessionTrackerJson = null;
                        prevFlashCardFolder.SessionFullyLearnt = 0;
                    }
                    await _flashCardFolderService.UpdateAsync(prevFlashCardFolder.Id, prevFlashCardFolder);
                }
                return errorList;
            }
            catch (Exception ex)
            {
                // Any exception, including one raised after some cards were already saved, reports
                // the whole input as failed.
                return listItem;
            }
        }

        public async Task<IEnumerable<FlashCardPageDTO>> ListOfFlashCardPagesAsync(string flashcardId)
        {
            try
            {
                //get the flashcard
                FlashCard flashcard = await _flashCardService.GetByIdAsync(flashcardId);
                if (flashcard == null)
                {
                    return null;
                }
                // Whether the card carries a DeletedDate is passed to the page query as its second
                // argument.
                var deleted = flashcard.DeletedDate.HasValue;
                // The page query is synchronous; Task.FromResult only wraps the materialized list.
                return await Task.FromResult(_flashCardPageService.ListOrderedByPageFromParentId(flashcardId, deleted).ToList());
            }
            catch (Exception ex)
            {
                return null;
            }

        }

        /// <summary>
        /// Builds the home entry for a folder's deck, named as the folder title, a space and the
        /// translated default deck text; a title "Biology" gives "Biology " followed by that text.
        /// A missing folder throws when Title is read, and the catch returns null.
        /// </summary>
        public async Task<HomeItemDTO> GetFolderFlashCardDeck(string flashcardFolderId)
        {
            try
            {
                var translationService = _containerService.Resolve<ISharedTranslationService>();
                var deckname = translationService.DefaultFlashcardDeckText;
                //get the flashcardFolder
                var flashcardFolder = await _flashCardFolderService.GetByIdAsync(flashcardFolderId);
                var mapperAggregation = new MapperAggregation();
                var translationService1 = _containerService.Resolve<ISharedTranslationService>();
                var data = flashcardFolder.Title + translationService1.DefaultFlashcardDeckText;
                return mapperAggregation.MapperDeck(flashcardFolder, flashcardFolder.Title + " " + deckname);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        public async Task<bool> IsFlashcardsRevisionInitiated()
        {
            try
            {
                // Returns true once the folder service finds any revised folder; a null result or
                // an exception gives false.
                var flashcardFolder = await _flashCardFolderService.GetAnyRevisedAsync();
                if (flashcardFolder != null)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Moves cards into the target folder and adjusts the counters of both the target and the
        /// source folder (taken from the first item's card). The result lists items whose card was
        /// not found.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> MoveFlashCards(IEnumerable<HomeItemDTO> listItem, string flashCardFolderId)
        {
            List<HomeItemDTO> errorList = new List<HomeItemDTO>();
            try
            {
                if (listItem == null)
                    return listItem;

                if (listItem.Count() == 0)
                    return listItem;

                var firstItem = listItem.FirstOrDefault();
                var firstFlashcard = await _flashCardService.GetByIdAsync(firstItem?.HomeItemId);
                var prevFlashCardFolderId = firstFlashcard?.FlashCardFolderId;
                var prevFlashCardFolder = await _flashCardFolderService.GetByIdAsync(prevFlashCardFolderId);
                var prevFlashCardCount = prevFlashCardFolder?.FlashCardsCount;
                // If the target folder is not found, the loop is skipped and the whole input is
                // returned at the end as failed, with nothing changed.
                var flashCardFolder = await _flashCardFolderService.GetByIdAsync(flashCardFolderId);

                if (flashCardFolder != null)
                {
                    var flashCardCount = flashCardFolder.FlashCardsCount;
                    foreach (var item in listItem)
                    {
                        var flashCard = await _flashCardService.GetByIdAsync(item.HomeItemId);
                        if (flashCard != null)
                        {
                            // Cards already in the target folder are skipped, so they change no
                            // counter and are not reported as errors.
                            if (flashCard.FlashCardFolderId == flashCardFolderId) continue;
                            flashCard.FlashCardFolderId = flashCardFolderId;
                            // Unlike deletion, counters here are adjusted per card: the target
                            // gains one card and, by the same 0 and 3 rule, one not-revised or
                            // revised; the source loses the same amounts.
                            flashCardCount++;
                            if (flashCard.RevisionValue == 0)
                            {
                                flashCardFolder.NotRevised++;
                            }
                            if (flashCard.RevisionValue == 3)
                            {
                                flashCardFolder.Revised++;
                            }
                            if (prevFlashCardFolder != null)
                            {
                                if (flashCard.RevisionValue == 0)
                                {
                                    prevFlashCardFolder.NotRevised--;
                                }
                                if (flashCard.RevisionValue == 3)
                                {
                                    prevFlashCardFolder.Revised--;
                                }
                                // prevFlashCardCount is a local copy that is written back to the
                                // source folder only after the loop.
                                prevFlashCardCount--;

                                // As in deletion, leaving a folder from box 5 lowers the source's
                                // SessionFullyLearnt, floored at zero.
                                if (flashCard.SessionBox == 5)
                                {
                                    if (prevFlashCardFolder.SessionFullyLearnt > 0)
                                        prevFlashCardFolder.SessionFullyLearnt -= 1;
                                }
                            }

                            //testing the SessionSequence
                            if (flashCardFolder.SessionIndex != null)
                            {
                                // When the target has an active session, the moved card takes the
                                // next sequence slot, wrapping at 10: SessionIndex 3 gives "4" and
                                // 9 gives "0". It then restarts in box 1, not viewed.
                                flashCard.SessionSequence = ((flashCardFolder.SessionIndex + 1) % 10).ToString();
                                flashCard.SessionBox = 1;
                                flashCard.SessionViewed = false;
                            }
                            await _flashCardService.UpdateAsync(flashCard.Id, flashCard);
                        }
                        else
                        {
                            errorList.Add(item);
                        }
                    }
                    // The target's new count is its starting count plus the cards actually moved;
                    // skipped and missing cards add nothing.
                    flashCardFolder.FlashCardsCount = flashCardCount;

                    // The source is saved only when it differs from the target by Id.
                    // prevFlashCardCount has a value whenever prevFlashCardFolder is non-null,
                    // since both come from the same lookup.
                    if (prevFlashCardFolder != null && prevFlashCardFolder.Id != flashCardFolder.Id)
                    {

                        prevFlashCardFolder.FlashCardsCount = prevFlashCardCount.Value;
                        // Session limits are clamped to the remaining count, as in deletion; an
                        // emptied source also loses SessionAt and SessionScore.
                        if (prevFlashCardFolder.FlashCardsCount != 0)
                        {
                            if (prevFlashCardFolder.SessionMaxCard > prevFlashCardFolder.FlashCardsCount)
                            {
                                prevFlashCardFolder.SessionMaxCard = prevFlashCardFolder.FlashCardsCount;
                            }
                            if (prevFlashCardFolder.SessionCurrentCount > prevFlashCardFolder.FlashCardsCount)
                            {
                                prevFlashCardFolder.SessionCurrentCount = prevFlashCardFolder.FlashCardsCount;
                            }
                        }
                        else
                        {
                            prevFlashCardFolder.SessionIndex = null;
                            prevFlashCardFolder.SessionAt = null;
                            prevFlashCardFolder.SessionScore = 0;
                            prevFlashCardFolder.SessionFullyLearnt = 0;
                            prevFlashCardFolder.SessionCurrentCount = 0;
                            prevFlashCardFolder.SessionMaxCard = 0;
                            prevFlashCardFolder.SessionTrackerJson = null;
                        }
                        await _flashCardFolderService.UpdateAsync(prevFlashCardFolder.Id, prevFlashCardFolder);
                    }
                    await _flashCardFolderService.UpdateAsync(flashCardFolder.Id, flashCardFolder);

                    //Mixpanel Registering
                    if (_containerService.IsRegistered<IAnalyticService>())
                    {
                        var analyticService = _containerService.Resolve<IAnalyticService>();
                        analyticService.TrackItemMove("Flashcards");
                    }

                    return errorList;
                }
            }
            catch (Exception ex)
            {
                // An exception after some cards were saved still reports the whole input as
                // failed.
                return listItem;
            }
            // Reached only when the target folder was not found.
            return listItem;
        }

        /// <summary>
        /// Copies revision value, color, page count and session fields from each DTO onto the
        /// stored card; the card's other fields keep their stored values.
        /// </summary>
        public async Task<IEnumerable<FlashCardDTO>> UpdateFlashCards(IEnumerable<FlashCardDTO> listItem)
        {
            List<FlashCardDTO> errorList = new List<FlashCardDTO>();
            try
            {
                if (listItem == null)
                    return listItem;

                if (listItem.Count() == 0)
                    return listItem;

                var firstItem = listItem.FirstOrDefault();
                // The folder to recount is taken from the first item's stored card, not from the
                // DTO.
                var firstFlashcard = await _flashCardService.GetByIdAsync(firstItem?.Id);
                var prevFlashCardFolderId = firstFlashcard?.FlashCardFolderId;
                var prevFlashCardFolder = await _flashCardFolderService.GetByIdAsync(prevFlashCardFolderId);
                var prevFlashCardCount = prevFlashCardFolder?.FlashCardsCount;
                foreach (var item in listItem)
                {
                    var flashCard = await _flashCardService.GetByIdAsync(item.Id);
                    if (flashCard != null)
                    {
                        flashCard.RevisionValue = item.RevisionValue;
                        flashCard.ColorValue = item.ColorValue;
                        flashCard.PagesCount = item.PagesCount;
                        //Sessions
                        flashCard.SessionViewed = item.SessionViewed;
                        flashCard.SessionBox = item.SessionBox;
                        flashCard.SessionSequence = item.SessionSequence;
                        await _flashCardService.UpdateAsync(flashCard.Id, flashCard);
                    }
                    else
                    {
                        errorList.Add(item);
                    }
                }
                if (prevFlashCardFolder != null)
                {
                    // Same recount as in deletion, but session limits are not clamped here.
                    var childItems = _flashCardService.ListByParentId(prevFlashCardFolder.Id);
                    prevFlashCardFolder.NotRevised = 0;
                    prevFlashCardFolder.Revised = 0;
                    foreach (var itemInFolder in childItems)
                    {
                        var flashCardItem = (FlashCardDTO)itemInFolder;
                        if (flashCardItem.RevisionValue == 0)
                        {
                            prevFlashCardFolder.NotRevised++;
                        }
                        if (flashCardItem.RevisionValue == 3)
                        {
                            prevFlashCardFolder.Revised++;
                        }
                    }
                    prevFlashCardFolder.FlashCardsCount = childItems.Count();
                    await _flashCardFolderService.UpdateAsync(prevFlashCardFolder.Id, prevFlashCardFolder);
                }
                return errorList;
            }
            catch (Exception ex)
            {
                return listItem;
            }
        }

    }
}
