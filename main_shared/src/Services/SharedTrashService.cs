/*
 * Sends a batch of home items to a trash aggregation to delete or restore them, and returns the
 * items that failed. Each operation splits the batch by HomeTypeDef into notes, cards, flash
 * cards, memo pages and calendar pages. For each group that is not empty, it awaits the matching
 * aggregation call, in that order and one after another. Failures reported by each call are
 * gathered into one list. Items of any other type are passed to no aggregation and never appear in
 * the result.
 */
using DryIoc;
using main_shared.Aggregations;
using main_shared.Domain.Models;
using main_shared.Domain.Services;
using main_shared.Domains.Aggregations;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace main_shared.Services
{
    public class SharedTrashService : ISharedTrashService
    {
        private readonly IContainer _containerService;
        /// <summary>
        /// Built in the constructor from the same container rather than injected, so each instance
        /// of this service holds its own aggregation.
        /// </summary>
        private readonly ITrashAggregation _trashAggregation;


        public SharedTrashService(IContainer containerService)
        {
            _containerService = containerService;
            _trashAggregation = new TrashAggregation(_containerService);
        }

        /// <summary>
        /// Returns an empty list when every group succeeds. For example, with two notes and one
        /// card in, if RemoveNoteAsync reports one note and RemoveCardAsync returns null, the
        /// result holds just that one note.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> RemoveAsync(IEnumerable<HomeItemDTO> trashItem)
        {
            List<HomeItemDTO> errorList = new List<HomeItemDTO>();

            try
            {
                // A null batch comes back as null and an empty batch comes back as the same empty
                // sequence, so no aggregation is called for either.
                if (trashItem == null)
                {
                    return trashItem;
                }
                if (trashItem.Count() == 0)
                {
                    return trashItem;
                }

                // Where is lazy, so this filter runs over the batch again each time it is counted
                // here or enumerated by the aggregation.
                var notes = trashItem.Where(p => p.HomeTypeDef == HomeItemType.Note);
                if (notes != null && notes.Count() > 0)
                {
                    var ret = await _trashAggregation.RemoveNoteAsync(notes);
                    // A null or empty result from the aggregation means that group had no
                    // failures, so nothing is added.
                    if (ret != null && ret.Count() > 0)
                    {
                        errorList.AddRange(ret);
                    }
                }


                //For Card
                var cards = trashItem.Where(p => p.HomeTypeDef == HomeItemType.Card);
                if (cards != null && cards.Count() > 0)
                {
                    var ret = await _trashAggregation.RemoveCardAsync(cards);
                    if (ret != null && ret.Count() > 0)
                    {
                        errorList.AddRange(ret);
                    }
                }

                //For FlashCard
                var flashcards = trashItem.Where(p => p.HomeTypeDef == HomeItemType.FlashCard);
                if (flashcards != null && flashcards.Count() > 0)
                {
                    var ret = await _trashAggregation.RemoveFlashCardAsync(flashcards);
                    if (ret != null && ret.Count() > 0)
                    {
                        errorList.AddRange(ret);
                    }
                }

                //For MemoPage
                var memoPages = trashItem.Where(p => p.HomeTypeDef == HomeItemType.MemoPage);
                if (memoPages != null && memoPages.Count() > 0)
                {
                    var ret = await _trashAggregation.RemoveMemoPageAsync(memoPages);
                    if (ret != null && ret.Count() > 0)
                    {
                        errorList.AddRange(ret);
                    }
                }


                //For CalendarPage
                var calendarPages = trashItem.Where(p => p.HomeTypeDef == HomeItemType.CalendarPage);
                if (calendarPages != null && calendarPages.Count() > 0)
                {
                    var ret = await _trashAggregation.RemoveCalendarPageAsync(calendarPages);
                    if (ret != null && ret.Count() > 0)
                    {
                        errorList.AddRange(ret);
                    }
                }

                return errorList;

            }
            catch (Exception ex)
            {
                // Any exception from any step, even one thrown after earlier groups have finished,
                // makes the whole input batch the result. Failures already gathered in errorList
                // are dropped.
                return trashItem;
            }

        }

        /// <summary>
        /// Mirrors RemoveAsync step for step, calling the aggregation's Restore methods in the same
        /// type order. It gives the same results for null, empty and failing input.
        /// </summary>
        public async Task<IEnumerable<HomeItemDTO>> RestoreAsync(IEnumerable<HomeItemDTO> trashItem)
        {
            List<HomeItemDTO> errorList = new List<HomeItemDTO>();

            try
            {
                if (trashItem == null)
                {
                    return trashItem;
                }
                if (trashItem.Count() == 0)
                {
                    return trashItem;
                }

                var notes = trashItem.Where(p => p.HomeTypeDef == HomeItemType.Note);
                if (notes != null && notes.Count() > 0)
                {
                    var ret = await _trashAggregation.RestoreNoteAsync(notes);
                    if (ret != null && ret.Count() > 0)
                    {
                        errorList.AddRange(ret);
                    }
                }


                //For Card
                var cards = trashItem.Where(p => p.HomeTypeDef == HomeItemType.Card);
                if (cards != null && cards.Count() > 0)
                {
                    var ret = await _trashAggregation.RestoreCardAsync(cards);
                    if (ret != null && ret.Count() > 0)
                    {
                        errorList.AddRange(ret);
                    }
                }

                //For FlashCard
                var flashcards = trashItem.Where(p => p.HomeTypeDef == HomeItemType.FlashCard);
                if (flashcards != null && flashcards.Count() > 0)
                {
                    var ret = await _trashAggregation.RestoreFlashCardAsync(flashcards);
                    if (ret != null && ret.Count() > 0)
                    {
                        errorList.AddRange(ret);
                    }
                }

                //For MemoPage
                var memoPages = trashItem.Where(p => p.HomeTypeDef == HomeItemType.MemoPage);
                if (memoPages != null && memoPages.Count() > 0)
                {
                    var ret = await _trashAggregation.RestoreMemoPageAsync(memoPages);
                    if (ret != null && ret.Count() > 0)
                    {
                        errorList.AddRange(ret);
                    }
                }


                //For CalendarPage
                var calendarPages = trashItem.Where(p => p.HomeTypeDef == HomeItemType.CalendarPage);
                if (calendarPages != null && calendarPages.Count() > 0)
                {
                    var ret = await _trashAggregation.RestoreCalendarPageAsync(calendarPages);
                    if (ret != null && ret.Count() > 0)
                    {
                        errorList.AddRange(ret);
                    }
                }

                // The list holds failures from every group in the order the groups were processed,
                // with notes first and calendar pages last.
                return errorList;

            }
            catch (Exception ex)
            {
                // As in RemoveAsync, an exception returns the full input batch instead of the
                // partial failure list.
                return trashItem;
            }
        }


    }
}
