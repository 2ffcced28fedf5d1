using main_shared.Domain.Services;
using sync_shared.Domain.Services;
using sync_shared.Services.OpenAPI.v1;
using DryIoc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace main_shared.Services
{
    /// <summary>
    /// SharedMemoService
    /// </summary>
    public class SharedMemoService : ISharedMemoService
    {
        /// <summary>
        /// containerService
        /// </summary>
        private readonly IContainer _containerService;
        /// <summary>
        /// memoPageService
        /// </summary>
        private readonly IMemoPageService _memoPageService;


        /// <summary>
        /// SharedMemoService
        /// </summary>
        public SharedMemoService(IContainer containerService)
        {
            _containerService = containerService;
            // The memo page service is resolved once here and reused by every call on this
            // instance.
            _memoPageService = _containerService.Resolve<global::sync_shared.Domain.Services.IMemoPageService>();
        }

        /// <summary>
        /// Lire une page de mémo en base de données
        /// </summary> 
        public async Task<MemoPageDTO> GetByIdAsync(string noteId)
        {
            try
            {
                // Get the note from service
                var getByIdResult = await _memoPageService.GetByIdAsync(noteId);
                // Null is returned both when the page is not found and when the lookup throws, so
                // callers cannot tell the two apart.
                if (getByIdResult != null)
                {
                    return getByIdResult;
                }
                else
                {
                    return null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Lire la liste des pagesmémos
        /// </summary> 
        public async Task<IEnumerable<MemoPageDTO>> ListOfAllMemos()
        {
            try
            {
                // The listing is synchronous. Task.FromResult only wraps the materialised list,
                // newest pages first.
                var getResult = await Task.FromResult(_memoPageService.ListOrderedByCreationDateDesc().ToList());
                // On retourne la valeur
                return getResult;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Modifier une liste de page de mémo en base de données
        /// </summary> 
        public async Task<IEnumerable<MemoPageDTO>> UpdateMemo(IEnumerable<MemoPageDTO> listPages)
        {
            List<MemoPageDTO> errorList = new List<MemoPageDTO>();
            try
            {
                // A null or empty input is returned as is, so callers get back null for null and
                // empty for empty.
                if (listPages == null)
                {
                    return listPages;
                }
                if (listPages.Count() == 0)
                {
                    return listPages;
                }
                foreach (var page in listPages)
                {
                    // Get the note from service
                    var getByIdResult = await _memoPageService.GetByIdAsync(page.Id);
                    if (getByIdResult != null)
                    {
                        // Only the phone number is copied from the incoming page. All other fields
                        // keep their stored values.
                        getByIdResult.PhoneNumber = page.PhoneNumber;
                        // Modification en base de donnée
                        await _memoPageService.UpdateAsync(getByIdResult.Id, getByIdResult);
                    }
                    else
                    {
                        // Pages whose id is not found are collected. An empty result means every
                        // page was updated.
                        errorList.Add(page);
                    }
                }
                return errorList;
            }
            catch (Exception)
            {
                // On any exception the whole input is returned as failed, including pages that may
                // already have been saved.
                return listPages;
            }
        }

        /// <summary>
        /// Supprimer une liste de page de mémo en base de données
        /// </summary> 
        public async Task<IEnumerable<MemoPageDTO>> DeleteMemo(IEnumerable<MemoPageDTO> listPages)
        {
            List<MemoPageDTO> errorList = new List<MemoPageDTO>();
            try
            {
                // Resolved before the null check, so a resolution failure also ends in the catch
                // and returns the input.
                var sharedReminderService = _containerService.Resolve<ISharedReminderService>();
                if (listPages == null)
                {
                    return listPages;
                }
                if (listPages.Count() == 0)
                {
                    return listPages;
                }
                foreach (var page in listPages)
                {
                    // Get the note from service
                    var getByIdResult = await _memoPageService.GetByIdAsync(page.Id);
                    if (getByIdResult != null)
                    {
                        // The page is not removed. Setting DeletedDate moves it to the bin.
                        getByIdResult.DeletedDate = DateTimeOffset.Now;
                        // Mise au corbeille en base de donnée
                        await _memoPageService.UpdateAsync(getByIdResult.Id, getByIdResult);

                        // Si l'alert existe aussi delete la aussi
                        if (page.AlertId != null)
                        {
                            // The reminder is looked up from the incoming page's AlertId, not from
                            // the stored page.
                            await sharedReminderService.DeleteMemoPageReminder(page.Id);
                        }
                    }
                    else
                    {
                        errorList.Add(page);
                    }
                }
                // Only pages that were not found are returned. Any exception returns the whole
                // input list instead.
                return errorList;
            }
            catch (Exception)
            {
                return listPages;
            }
        }

    }
}
