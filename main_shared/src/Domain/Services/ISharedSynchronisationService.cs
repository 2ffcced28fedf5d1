/*
 * Declares synchronization together with progress state: an int progress value, flags for whether
 * the database has synchronized once and whether a sharing notification is pending, and counts of
 * files, or of files and tables, left to upload. Each Synchronisation member is asynchronous,
 * returns a bool and takes a CancellationToken. The view to refresh is picked by SynchroViewType,
 * SynchroPagesType or SynchroOnePageType with an item id, or by a separate member for agenda
 * months, memos, contacts, search and shared items.
 */
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace main_shared.Domain.Services
{
    public interface ISharedSynchronisationService
    {
        
        /// <summary>
        /// Has a setter in the contract, unlike the two flags below, so code holding the interface
        /// can write the progress value.
        /// </summary>
        int SynchronisationProgress { get; set; }
        Boolean IsDatabaseSynchronizedOnce { get; }
        Boolean PendingSharingNotification { get; }
        
        Task<bool> UpdatePendingNotification();
        int GetNbOfFileToUploadsync();
        int GetNbOfFileAndTablesToUploadsync();
        Task<bool> SynchronisationFileToUploadAsync(CancellationToken cancellationToken = default);
        Task<bool> SynchronisationMainPageViewAsync(CancellationToken cancellationToken = default);
        Task<bool> SynchronisationViewAsync(SynchroViewType synchro, CancellationToken cancellationToken = default);


        /// <summary>
        /// Takes a List of NoteBrowsingDTO rather than an IEnumerable; the card member below takes
        /// a List of CardBrowsingDTO.
        /// </summary>
        Task<bool> SynchronisationFirstNotePagesPreviewAsync(List<main_shared.ModelsDTO.NoteBrowsingDTO> browseList, CancellationToken cancellationToken = default);
        Task<bool> SynchronisationFirstCardPagesPreviewAsync(List<main_shared.ModelsDTO.CardBrowsingDTO> browseList, CancellationToken cancellationToken = default);


        Task<bool> SynchronisationPagesViewAsync(SynchroPagesType synchro, string itemId, CancellationToken cancellationToken = default);
        
        Task<bool> SynchronisationAPageViewAsync(SynchroOnePageType synchro, string itemd, CancellationToken cancellationToken = default);
        
        /// <summary>
        /// Year and month are plain ints, so the signature itself does not limit the month to a
        /// range.
        /// </summary>
        Task<bool> SynchronisationAgendaMonthPagesViewAsync(string agendaid, int year, int month, CancellationToken cancellationToken = default);
        /// <summary>
        /// Its CancellationToken has no default, so callers must pass one, as with the two
        /// shared-with-me members.
        /// </summary>
        Task<bool> SynchronisationAllMemoPagesViewAsync(CancellationToken cancellationToken);
        Task<bool> SynchronisationListContactViewAsync(CancellationToken cancellationToken = default);

        Task<bool> SynchronisationSearchViewAsync(CancellationToken cancellationToken = default);

        Task<bool> SynchronisationSharedWithMePagesViewAsync(SharedItemType type, string sharedId, CancellationToken cancellationToken);

        Task<bool> SynchronisationZipSharedWithMePagesViewAsync(SharedItemDTO shareItem, CancellationToken cancellationToken);
    }
}
