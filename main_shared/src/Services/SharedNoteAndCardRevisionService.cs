/*
 * Computes revision statistics for card and note folders and keeps each folder's stored revision
 * counters in step with the revision state of its items. Every public method resolves the
 * sync_shared services it needs from the DryIoc container at call time, loads an entity by id, and
 * writes changes back through that service's UpdateAsync. The two score methods recount a folder's
 * children by RevisionValue and persist the folder only when its stored counters differ, then
 * derive percentages from the counts. The two update methods set one item's state and then adjust
 * the parent folder's counters by one instead of recounting. Each of the four public methods
 * catches any exception and returns null or false.
 */
using main_shared.Domain.Services;
using main_shared.ModelsDTO.Attributes;
using main_shared.ModelsDTO.Revision;
using sync_shared.Domain.Models;
using DryIoc;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace main_shared.Services
{
    /// <summary>
    /// SharedNoteAndCardRevisionService
    /// </summary>
    public class SharedNoteAndCardRevisionService : ISharedNoteAndCardRevisionService
    {
        /// <summary>
        /// Container from which every service is resolved per call; no service instance is held by
        /// this class between calls.
        /// </summary>
        private readonly IContainer _containerService;

        /// <summary>
        /// SharedNoteAndCardRevisionService
        /// </summary>
        public SharedNoteAndCardRevisionService(IContainer containerService)
        {
            _containerService = containerService;
        }


        /// <summary>
        /// Update la récupération de status de révisions de la cardFolder
        /// </summary>
        public async Task<FolderScoreDTO> GetCardFolderRevisionScores(string folderId)
        {
            // Any exception, including a failed Resolve or a failing UpdateAsync, is swallowed and
            // ends at the final return null, the same result as a missing folder.
            try
            {
                var cardFolderService = _containerService.Resolve<global::sync_shared.Domain.Services.ICardFolderService>();
                var cardfolder = await cardFolderService.GetByIdAsync(folderId);
                if (cardfolder != null)
                {
                    var cardService = _containerService.Resolve<global::sync_shared.Domain.Services.ICardService>();
                    // The denominator for the percentages comes from AllCount(folderId), while the
                    // three status counts come from the ListByParentId child list, so cards with
                    // any other RevisionValue (for example Inactive) raise cardCount without
                    // raising any of the three counters.
                    var cardCount = cardService.AllCount(folderId);
                    // Get children
                    var allchildren = cardService.ListByParentId(cardfolder.Id);
                    // Each Where/Count pass enumerates allchildren again, so the child sequence is
                    // walked three times.
                    var revisedCount = allchildren.Where(p => p.RevisionValue == (int)RevisionStateType.Revised).Count();
                    var onRevisedCount = allchildren.Where(p => p.RevisionValue == (int)RevisionStateType.OnRevised).Count();
                    var notRevisedCount = allchildren.Where(p => p.RevisionValue == (int)RevisionStateType.NotRevised).Count();
                    // Si un nombre de compteur diffère on met a jour le service
                    if (revisedCount != cardfolder.Revised || onRevisedCount != cardfolder.OnRevised || notRevisedCount != cardfolder.NotRevised || cardCount != cardfolder.CardsCount)
                    {
                        // Reached only when at least one stored counter differs from the fresh
                        // count, so an unchanged folder is not written back.
                        cardfolder.Revised = revisedCount;
                        cardfolder.OnRevised = onRevisedCount;
                        cardfolder.NotRevised = notRevisedCount;
                        cardfolder.CardsCount = cardCount;
                        await cardFolderService.UpdateAsync(cardfolder.Id, cardfolder);
                    }
                    // Calcul les pourcentages en fonction du nbre de cards dans le dossier
                    float finnishedScore = 0;
                    if (cardCount > 0)
                    {
                        // Casting cardCount to float keeps the division fractional: with 10 cards
                        // and 3 revised, 3 * 100 / 10f gives 30.0.
                        finnishedScore = cardfolder.Revised * 100 / (float)cardCount;
                    }
                    float inProgressScore = 0;
                    if (cardCount > 0)
                    {
                        inProgressScore = cardfolder.OnRevised * 100 / (float)cardCount;
                    }
                    float pendingScore = 0;
                    if (cardCount > 0)
                    {
                        pendingScore = cardfolder.NotRevised * 100 / (float)cardCount;
                    }
                    float noStatusScore = 0;
                    if (cardCount > 0)
                    {
                        // The remainder after the three percentages, covering cards in none of the
                        // three states: with 10 cards split 3 revised, 2 on revised and 4 not
                        // revised, this is 100 - 30 - 20 - 40 = 10.
                        noStatusScore = 100 - finnishedScore - inProgressScore - pendingScore;
                    }

                    // Calcul du score de revision en %
                    float globalScore = 0;
                    // Unlike the percentages, the global score divides by the sum of the three
                    // counters rather than by cardCount, so cards outside those three states do
                    // not lower it.
                    var total = cardfolder.Revised + cardfolder.OnRevised + cardfolder.NotRevised;
                    if (total > 0)
                    {
                        // A revised card counts fully, an on-revised card half and a not-revised
                        // card one tenth; with 3, 2 and 4 the total is 9, giving (9 - 1 - 3.6) *
                        // 100 / 9 = 48.9, floored to 48.
                        globalScore = (int)Math.Floor((total - (cardfolder.OnRevised * 0.5f) - (cardfolder.NotRevised * 0.9f)) * 100 / total);
                    }

                    var revisionState = new FolderScoreDTO
                    {
                        FinnishedScore = finnishedScore,
                        InProgressScore = inProgressScore,
                        PendingScore = pendingScore,
                        NoStatusScore = noStatusScore,
                        GlobalScore = globalScore
                    };
                    return revisionState;
                }
            }
            catch (Exception)
            {

            }
            // Callers cannot tell a missing folder from a failure, as both give null.
            return null;
        }

        /// <summary>
        /// Update la récupération de status de révisions de la noteFolder
        /// </summary>
        public async Task<FolderScoreDTO> GetNoteFolderRevisionScores(string folderId)
        {
            // Same steps as GetCardFolderRevisionScores, applied to a note folder, its notes and
            // its NotesCount field.
            try
            {
                var noteFolderService = _containerService.Resolve<global::sync_shared.Domain.Services.INoteFolderService>();
                var notefolder = await noteFolderService.GetByIdAsync(folderId);
                if (notefolder != null)
                {
                    var noteService = _containerService.Resolve<global::sync_shared.Domain.Services.INoteService>();
                    // As with cards, the percentage denominator comes from AllCount while the
                    // status counts come from the child list.
                    var noteCount = noteService.AllCount(folderId);
                    // Get children
                    var allchildren = noteService.ListByParentId(notefolder.Id);
                    var revisedCount = allchildren.Where(p => p.RevisionValue == (int)RevisionStateType.Revised).Count();
                    var onRevisedCount = allchildren.Where(p => p.RevisionValue == (int)RevisionStateType.OnRevised).Count();
                    var notRevisedCount = allchildren.Where(p => p.RevisionValue == (int)RevisionStateType.NotRevised).Count();
                    // Si un nombre de compteur diffère on met a jour le service
                    if (revisedCount != notefolder.Revised || onRevisedCount != notefolder.OnRevised || notRevisedCount != notefolder.NotRevised || noteCount != notefolder.NotesCount)
                    {
                        notefolder.Revised = revisedCount;
                        notefolder.OnRevised = onRevisedCount;
                        notefolder.NotRevised = notRevisedCount;
                        notefolder.NotesCount = noteCount;
                        // Written back only when a counter or NotesCount has drifted from the
                        // recount.
                        await noteFolderService.UpdateAsync(notefolder.Id, notefolder);
                    }
                    // Calcul les pourcentages
                    float finnishedScore = 0;
                    if (noteCount > 0)
                    {
                        finnishedScore = notefolder.Revised * 100 / (float)noteCount;
                    }
                    float inProgressScore = 0;
                    if (noteCount > 0)
                    {
                        inProgressScore = notefolder.OnRevised * 100 / (float)noteCount;
                    }
                    float pendingScore = 0;
                    if (noteCount > 0)
                    {
                        pendingScore = notefolder.NotRevised * 100 / (float)noteCount;
                    }
                    float noStatusScore = 0;
                    if (noteCount > 0)
                    {
                        // Share of notes whose RevisionValue is none of Revised, OnRevised or
                        // NotRevised.
                        noStatusScore = 100 - finnishedScore - inProgressScore - pendingScore;
                    }
                    // Calcul du score de revision en %
                    float globalScore = 0;
                    var total = notefolder.Revised + notefolder.OnRevised + notefolder.NotRevised;
                    if (total > 0)
                    {
                        // Same weighting as for cards: with 5 revised and 5 on revised, (10 - 2.5)
                        // * 100 / 10 = 75.
                        globalScore = (int)Math.Floor((total - (notefolder.OnRevised * 0.5f) - (notefolder.NotRevised * 0.9f)) * 100 / total);
                    }

                    var revisionState = new FolderScoreDTO
                    {
                        FinnishedScore = finnishedScore,
                        InProgressScore = inProgressScore,
                        PendingScore = pendingScore,
                        NoStatusScore = noStatusScore,
                        GlobalScore = globalScore
                    };
                    return revisionState;
                }
            }
            catch (Exception)
            {

            }
            // Reached when the note folder is not found or any step threw.
            return null;
        }

        /// <summary>
        /// Mise à jour d'un état de la revision d'une card
        /// </summary>
        public async Task<bool> UpdateCardRevisionState(string cardId, RevisionStateType newState)
        {
            try
            {
                var cardService = _containerService.Resolve<global::sync_shared.Domain.Services.ICardService>();
                var card = await cardService.GetByIdAsync(cardId);
                if (card != null)
                {
                    // The old state must be read before RevisionValue is overwritten, since it
                    // selects which folder counter to decrement below.
                    var previousState = (RevisionStateType)card.RevisionValue;
                    card.RevisionValue = (int)newState;
                    // The card is saved before the folder is touched, so if the folder step
                    // throws, the card keeps its new state, the folder counters are not changed,
                    // and the method returns false.
                    await cardService.UpdateAsync(card.Id, card);
                    // Mise a jour du folder aussi
                    var folderId = card.CardFolderId;
                    // A card with no folder id is only updated itself and still returns true.
                    if (folderId != null)
                    {
                        var cardFolderService = _containerService.Resolve<global::sync_shared.Domain.Services.ICardFolderService>();
                        var folder = await cardFolderService.GetByIdAsync(folderId);
                        if (folder != null)
                        {
                            if (previousState == RevisionStateType.NotRevised)
                            {
                                // Decrements are clamped at zero so a stored counter never goes
                                // negative even if it was already out of step.
                                folder.NotRevised = folder.NotRevised > 0 ? folder.NotRevised - 1 : 0;
                            }
                            if (previousState == RevisionStateType.Revised)
                            {
                                folder.Revised = folder.Revised > 0 ? folder.Revised - 1 : 0;
                            }
                            if (previousState == RevisionStateType.OnRevised)
                            {
                                folder.OnRevised = folder.OnRevised > 0 ? folder.OnRevised - 1 : 0;
                            }
                            if (previousState == RevisionStateType.Inactive)
                            {
                                // The Inactive state maps to the NotActivated counter, which the
                                // score methods neither recount nor use.
                                folder.NotActivated = folder.NotActivated > 0 ? folder.NotActivated - 1 : 0;
                            }

                            // Increments are not clamped; exactly one of these four branches runs
                            // when newState is one of the four states, and none otherwise.
                            if (newState == RevisionStateType.NotRevised)
                            {
                                folder.NotRevised = folder.NotRevised + 1;
                            }
                            if (newState == RevisionStateType.Revised)
                            {
                                folder.Revised = folder.Revised + 1;
                            }
                            if (newState == RevisionStateType.OnRevised)
                            {
                                folder.OnRevised = folder.OnRevised + 1;
                            }
                            if (newState == RevisionStateType.Inactive)
                            {
                                folder.NotActivated = folder.NotActivated + 1;
                            }
                            // Update folder
                            await cardFolderService.UpdateAsync(folderId, folder);
                        }
                    }
                    // True once the card itself was saved, whether or not a folder was found and
                    // updated.
                    return true;
                }
            }
            catch (Exception)
            {

            }
            // False when the card id is unknown or any call threw.
            return false;
        }

        /// <summary>
        /// Mise à jour d'un état de la revision d'une note
        /// </summary>
        public async Task<bool> UpdateNoteRevisionState(string noteId, RevisionStateType newState)
        {
            try
            {
                // Note counterpart of UpdateCardRevisionState, with the same order: save the note
                // first, then adjust its folder.
                var noteService = _containerService.Resolve<global::sync_shared.Domain.Services.INoteService>();
                var note = await noteService.GetByIdAsync(noteId);
                if (note!=null)
                {
                    // Captured before the overwrite so the matching note folder counter can be
                    // decremented.
                    var previousState = (RevisionStateType)note.RevisionValue;
                    note.RevisionValue = (int)newState;
                    await noteService.UpdateAsync(note.Id, note);
                    // Mise a jour du folder aussi
                    var folderId = note.NoteFolderId;
                    if (folderId != null)
                    {
                        // Despite its variable name, this resolves the note folder service, and
                        // the folder below is a note folder.
                        var cardFolderService = _containerService.Resolve<global::sync_shared.Domain.Services.INoteFolderService>();
                        var folder = await cardFolderService.GetByIdAsync(folderId);
                        if (folder != null)
                        {
                            if (previousState == RevisionStateType.NotRevised)
                            {
                                folder.NotRevised = folder.NotRevised > 0 ? folder.NotRevised - 1 : 0;
                            }
                            if (previousState == RevisionStateType.Revised)
                            {
                                folder.Revised = folder.Revised > 0 ? folder.Revised - 1 : 0;
                            }
                            if (previousState == RevisionStateType.OnRevised)
                            {
                                folder.OnRevised = folder.OnRevised > 0 ? folder.OnRevised - 1 : 0;
                            }
                            if (previousState == RevisionStateType.Inactive)
                            {
                                // Clamped like the other decrements, keeping NotActivated at zero
                                // or above.
                                folder.NotActivated = folder.NotActivated > 0 ? folder.NotActivated - 1 : 0;
                            }

                            if (newState == RevisionStateType.NotRevised)
                            {
                                folder.NotRevised = folder.NotRevised + 1;
                            }
                            if (newState == RevisionStateType.Revised)
                            {
                                folder.Revised = folder.Revised + 1;
                            }
                            if (newState == RevisionStateType.OnRevised)
                            {
                                folder.OnRevised = folder.OnRevised + 1;
                            }
                            if (newState == RevisionStateType.Inactive)
                            {
                                // The folder is written only when it was found; a missing folder
                                // leaves the note updated and still yields true.
                                folder.NotActivated = folder.NotActivated + 1;
                            }
                            // Update folder
                            await cardFolderService.UpdateAsync(folderId, folder);
                        }
                    }
                    return true;
                }
            }
            catch (Exception)
            {

            }
            // Reached when the note does not exist or an exception was caught.
            return false;
        }
    }

}
