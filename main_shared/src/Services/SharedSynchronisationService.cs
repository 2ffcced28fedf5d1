using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DryIoc;
using http_shared.Domain.Services;
using main_shared.Aggregations;
using main_shared.Configuration;
using main_shared.Domain.Plateform;
using main_shared.Domain.Services;
using main_shared.Domains.Aggregations;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using sync_shared.Domain.Services;

namespace main_shared.Services
{
    /// <summary>
    /// Each screen syncs what it shows: the tables behind it (pull then push, through the table
    /// services) and then the page images it needs (BlobFileSynchroAggregation). As with the
    /// table services and the aggregation, true means something was pulled, pushed or moved,
    /// which the screens read as "reload". Nothing is synced while offline; the calls then
    /// return false.
    /// </summary>
    public class SharedSynchronisationService : ISharedSynchronisationService
    {
        private readonly IContainer _containerService;
        private readonly IBlobFileSynchroAggregation _blobFileSynchroAggregation;
        /// <summary>
        /// The delay length comes from SharedConstant.cSynchroQuickDelaySeconds and is shared by
        /// every table sync.
        /// </summary>
        private readonly TimeSpan _delayQuickSynchro = new TimeSpan(0, 0, SharedConstant.cSynchroQuickDelaySeconds);

        public int SynchronisationProgress { get; set; }

        /// <summary>
        /// The settings read runs on the thread pool and the getter blocks on its result. The
        /// awaited continuation therefore does not need the caller's context. A setting that was
        /// never stored (null) gives the default value.
        /// </summary>
        public bool IsDatabaseSynchronizedOnce => Task.Run(async () =>
            await _containerService.Resolve<ISettingsPlatformService>().GetPropertyToBoolAsync(SettingsConstant.cDatabaseSynchronizedDoneKey)).Result
            ?? SettingsConstant.defaultDatabaseSynchronizedDoneValue;

        /// <summary>
        /// Only UpdatePendingNotification changes this value.
        /// </summary>
        public bool PendingSharingNotification { get; private set; }

        public SharedSynchronisationService(IContainer containerService)
        {
            _containerService = containerService;
            _blobFileSynchroAggregation = new BlobFileSynchroAggregation(_containerService);
        }

        private bool _IsConnected() => _containerService.Resolve<IHttpClientAccount>().IsConnectedToInternet();

        /// <summary>
        /// Pulls then pushes each table in turn; true when any of them had work. A cancel ends it
        /// as the loader expects one (TaskCanceledException).
        /// </summary>
        private async Task<bool> _SyncTablesAsync(CancellationToken token, params Func<CancellationToken, Task<bool>>[] tables)
        {
            // Connectivity is checked once, before the first table. A table started after the
            // connection drops still runs.
            if (!_IsConnected())
            {
                return false;
            }
            bool changed = false;
            foreach (var table in tables)
            {
                // Cancellation is checked only between tables. A table that is already running
                // receives the token itself.
                if (token.IsCancellationRequested)
                {
                    throw new TaskCanceledException();
                }
                // |= does not short-circuit, so every table is synced even after an earlier one
                // reports a change.
                changed |= await table(token);
            }
            return changed;
        }

        private Func<CancellationToken, Task<bool>> _Table<T>(Func<T, int, TimeSpan, CancellationToken, Task<bool>> sync)
        {
            // The service is resolved when the returned function runs, not when it is built. Every
            // table uses the same batch size and delay.
            return token => sync(_containerService.Resolve<T>(), SharedConstant.cSynchroPerBatchToPushed, _delayQuickSynchro, token);
        }

        /// <summary>
        /// News are kept per language.
        /// </summary>
        private async Task<bool> _SyncGlobalNotificationsAsync(CancellationToken token)
        {
            var language = await _containerService.Resolve<ISettingsPlatformService>().GetPropertyToStringAsync(SettingsConstant.cLanguageKey);
            // A missing or empty language setting falls back to "en".
            return await _containerService.Resolve<IGlobalNotificationService>().SyncTableAsync(string.IsNullOrEmpty(language) ? "en" : language, SharedConstant.cSynchroPerBatchToPushed, _delayQuickSynchro, token);
        }

        public async Task<bool> UpdatePendingNotification()
        {
            if (!_IsConnected())
            {
                return false;
            }
            // True means the query ran, not that anything is pending. The answer itself is kept in
            // PendingSharingNotification.
            PendingSharingNotification = await _containerService.Resolve<INotificationService>().HasRemotePendingOperations(_delayQuickSynchro);
            return true;
        }

        public int GetNbOfFileToUploadsync() => _blobFileSynchroAggregation.GetNbOfBlobToUploadAsync();

        public int GetNbOfFileAndTablesToUploadsync() => _blobFileSynchroAggregation.GetNbOfBlobAndTableToUploadAsync();

        public async Task<bool> SynchronisationFileToUploadAsync(CancellationToken cancellationToken = default)
        {
            if (!_IsConnected())
            {
                return false;
            }
            // The upload and the removal are both awaited before they are combined, so the removal
            // runs even when the upload did work.
            bool uploaded = await _blobFileSynchroAggregation.UploadBlobFileNotSynchronisedAsync(SharedConstant.cBlobSynchroUploadBatchMax, true, cancellationToken);
            bool removed = await _blobFileSynchroAggregation.RemoveBlobFileToBeDeletedAsync(SharedConstant.cBlobSynchroDeleteBatchMax, SharedConstant.cBlobDaysBeforeDeleted, cancellationToken);
            return uploaded || removed;
        }

        /// <summary>
        /// Every table of the home screen, then the pending files. The first run done online is
        /// remembered in the settings (IsDatabaseSynchronizedOnce).
        /// </summary>
        public async Task<bool> SynchronisationMainPageViewAsync(CancellationToken cancellationToken = default)
        {
            // Tables are synced one after another in the order listed.
            bool changed = await _SyncTablesAsync(cancellationToken,
                _Table<IDeviceSettingService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                _Table<INoteFolderService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                _Table<INoteService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                _Table<INotePageService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                _Table<ICardFolderService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                _Table<ICardService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                _Table<ICardPageService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                _Table<IFlashCardFolderService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                _Table<IFlashCardService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                _Table<IFlashCardPageService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                _Table<IAgendaService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                _Table<ICalendarPageService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                _Table<IMemoPageService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                _Table<IAlertService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                _Table<IAppointmentService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                _Table<INoteEventService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                _Table<IOCRPageService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                _Table<ISharingDocumentService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                _Table<INotificationService>((s, r, d, t) => s.SyncTableAsync(r, d, t)));
            // This runs even when the table step returned false for being offline, because the
            // method makes its own connectivity check.
            changed |= await SynchronisationFileToUploadAsync(cancellationToken);
            // Connectivity is checked again at the end. A cancel throws before this point, so a
            // cancelled run is never recorded as done.
            if (_IsConnected())
            {
                await _containerService.Resolve<ISettingsPlatformService>().SetPropertyFromBoolAsync(SettingsConstant.cDatabaseSynchronizedDoneKey, true);
            }
            return changed;
        }

        public async Task<bool> SynchronisationViewAsync(SynchroViewType synchro, CancellationToken cancellationToken = default)
        {
            switch (synchro)
            {
                case SynchroViewType.SyncNotificationCenterView:
                    // _SyncGlobalNotificationsAsync already matches the table delegate shape, so
                    // it is passed directly without _Table.
                    return await _SyncTablesAsync(cancellationToken,
                        _Table<INotificationService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                        _Table<ISharingDocumentService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                        _Table<IAlertService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                        _SyncGlobalNotificationsAsync);
                case SynchroViewType.SyncCalendarEventsView:
                    return await _SyncTablesAsync(cancellationToken,
                        _Table<INoteEventService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                        _Table<IAppointmentService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                        _Table<IAlertService>((s, r, d, t) => s.SyncTableAsync(r, d, t)));
                case SynchroViewType.SyncNoteFolderView:
                    return await _SyncTablesAsync(cancellationToken,
                        _Table<INoteFolderService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                        _Table<INoteService>((s, r, d, t) => s.SyncTableAsync(r, d, t)));
                case SynchroViewType.SyncCardFolderView:
                    return await _SyncTablesAsync(cancellationToken,
                        _Table<ICardFolderService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                        _Table<ICardService>((s, r, d, t) => s.SyncTableAsync(r, d, t)));
                case SynchroViewType.SyncFlashCardFolderView:
                    return await _SyncTablesAsync(cancellationToken,
                        _Table<IFlashCardFolderService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                        _Table<IFlashCardService>((s, r, d, t) => s.SyncTableAsync(r, d, t)));
                case SynchroViewType.SyncAgendaFolderView:
                    return await _SyncTablesAsync(cancellationToken,
                        _Table<IAgendaService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                        _Table<ICalendarPageService>((s, r, d, t) => s.SyncTableAsync(r, d, t)));
                case SynchroViewType.SyncShareWithMeView:
                    bool sharedChanged = await _SyncTablesAsync(cancellationToken,
                        _Table<ISharingDocumentService>((s, r, d, t) => s.SyncTableAsync(r, d, t)),
                        _Table<INotificationService>((s, r, d, t) => s.SyncTableAsync(r, d, t)));
                    // The shared list is read after its tables are synced, so it includes shares
                    // that were just pulled.
                    var shared = _containerService.Resolve<ISharingDocumentService>().ListParentOrderedByCreationDateDesc();
                    // The download comes first in the ||, so it always runs, whatever the table
                    // step returned.
                    return await _blobFileSynchroAggregation.DownloadBlobFileForSharedItemsAsync(shared, false, cancellationToken) || sharedChanged;
                case SynchroViewType.SyncUserProfileView:
                    return await _SyncTablesAsync(cancellationToken,
                        _Table<IDeviceSettingService>((s, r, d, t) => s.SyncTableAsync(r, d, t)));
                default:
                    return false;
            }
        }

        public async Task<bool> SynchronisationFirstNotePagesPreviewAsync(List<NoteBrowsingDTO> browseList, CancellationToken cancellationToken = default)
        {
            // A null list gives false, the same as being offline.
            if (!_IsConnected() || browseList == null)
            {
                return false;
            }
            var notePageService = _containerService.Resolve<INotePageService>();
            // Only the first page of each item is taken. Items that have no pages are dropped.
            var firstPages = browseList.Select(p => notePageService.ListOrderedByPageFromParentId(p.Id).FirstOrDefault()).Where(p => p != null).ToList();
            return await _blobFileSynchroAggregation.DownloadBlobFileForNotePagesAsync(firstPages, false, cancellationToken);
        }

        public async Task<bool> SynchronisationFirstCardPagesPreviewAsync(List<CardBrowsingDTO> browseList, CancellationToken cancellationToken = default)
        {
            if (!_IsConnected() || browseList == null)
            {
                return false;
            }
            var cardPageService = _containerService.Resolve<ICardPageService>();
            var firstPages = browseList.Select(p => cardPageService.ListOrderedByPageFromParentId(p.Id).FirstOrDefault()).Where(p => p != null).ToList();
            return await _blobFileSynchroAggregation.DownloadBlobFileForCardPagesAsync(firstPages, false, cancellationToken);
        }

        public async Task<bool> SynchronisationPagesViewAsync(SynchroPagesType synchro, string itemId, CancellationToken cancellationToken = default)
        {
            if (!_IsConnected())
            {
                return false;
            }
            switch (synchro)
            {
                case SynchroPagesType.SyncNotePages:
                case SynchroPagesType.SyncNotePagesInTrash:
                    // The table result is discarded, so the return value reflects only the page
                    // downloads.
                    await _containerService.Resolve<INotePageService>().SyncTableAsync(SharedConstant.cSynchroPerBatchToPushed, _delayQuickSynchro, cancellationToken);
                    return await _blobFileSynchroAggregation.DownloadBlobFileForNotePagesAsync(itemId, synchro == SynchroPagesType.SyncNotePagesInTrash, cancellationToken);
                case SynchroPagesType.SyncCardPages:
                case SynchroPagesType.SyncCardPagesinTrash:
                    await _containerService.Resolve<ICardPageService>().SyncTableAsync(SharedConstant.cSynchroPerBatchToPushed, _delayQuickSynchro, cancellationToken);
                    return await _blobFileSynchroAggregation.DownloadBlobFileForCardPagesAsync(itemId, synchro == SynchroPagesType.SyncCardPagesinTrash, cancellationToken);
                case SynchroPagesType.SyncFlashCardPages:
                case SynchroPagesType.SyncFlashCardPagesinTrash:
                    await _containerService.Resolve<IFlashCardPageService>().SyncTableAsync(SharedConstant.cSynchroPerBatchToPushed, _delayQuickSynchro, cancellationToken);
                    return await _blobFileSynchroAggregation.DownloadBlobFileForFlashCardPagesAsync(itemId, synchro == SynchroPagesType.SyncFlashCardPagesinTrash, cancellationToken);
                case SynchroPagesType.SyncFlashCardDeckPages:
                    await _containerService.Resolve<IFlashCardPageService>().SyncTableAsync(SharedConstant.cSynchroPerBatchToPushed, _delayQuickSynchro, cancellationToken);
                    return await _blobFileSynchroAggregation.DownloadBlobFileForFlashCardDeckPagesAsync(itemId, false, cancellationToken);
                // A single page is downloaded without syncing its table first.
                case SynchroPagesType.SyncOneNotePage:
                    return await _blobFileSynchroAggregation.DownloadBlobFileForANotePageAsync(itemId, false, cancellationToken);
                case SynchroPagesType.SyncOneCardPage:
                    return await _blobFileSynchroAggregation.DownloadBlobFileForACardPageAsync(itemId, false, cancellationToken);
                default:
                    return false;
            }
        }

        public async Task<bool> SynchronisationAPageViewAsync(SynchroOnePageType synchro, string itemd, CancellationToken cancellationToken = default)
        {
            if (!_IsConnected())
            {
                return false;
            }
            switch (synchro)
            {
                case SynchroOnePageType.SyncMemoPage:
                case SynchroOnePageType.SyncMemoPageInTrash:
                    return await _blobFileSynchroAggregation.DownloadBlobFileForMemoPageAsync(itemd, synchro == SynchroOnePageType.SyncMemoPageInTrash, cancellationToken);
                case SynchroOnePageType.SyncCalendarPage:
                case SynchroOnePageType.SyncCalendarPageInTrash:
                    return await _blobFileSynchroAggregation.DownloadBlobFileForCalendarPageAsync(itemd, synchro == SynchroOnePageType.SyncCalendarPageInTrash, cancellationToken);
                default:
                    return false;
            }
        }

        public async Task<bool> SynchronisationAgendaMonthPagesViewAsync(string agendaid, int year, int month, CancellationToken cancellationToken = default)
        {
            bool changed = await _SyncTablesAsync(cancellationToken, _Table<ICalendarPageService>((s, r, d, t) => s.SyncTableAsync(r, d, t)));
            // The download comes first in the ||, so it runs whatever the table step returned.
            return await _blobFileSynchroAggregation.DownloadBlobFileForAgendaMonthPagesAsync(agendaid, year, month, false, cancellationToken) || changed;
        }

        public async Task<bool> SynchronisationAllMemoPagesViewAsync(CancellationToken cancellationToken)
        {
            bool changed = await _SyncTablesAsync(cancellationToken, _Table<IMemoPageService>((s, r, d, t) => s.SyncTableAsync(r, d, t)));
            return await _blobFileSynchroAggregation.DownloadBlobFileForAllMemoPagesAsync(false, cancellationToken) || changed;
        }

        public async Task<bool> SynchronisationListContactViewAsync(CancellationToken cancellationToken = default)
        {
            if (!_IsConnected())
            {
                return false;
            }
            var userId = _containerService.Resolve<IHttpClientAccount>().UserID;
            var contactSynchroAggregation = new ContactSynchroAggregation(_containerService);
            bool listed = await contactSynchroAggregation.UpdateContactListWithPseudoNameAsync(userId, cancellationToken);
            // Pictures are downloaded only when the contact list update succeeded.
            return listed && await contactSynchroAggregation.DownloadBlobContactPicturesAsync(userId, cancellationToken);
        }

        /// <summary>
        /// The user's search corpus is downloaded only when the server holds a newer one than the
        /// date kept in the settings.
        /// </summary>
        public async Task<bool> SynchronisationSearchViewAsync(CancellationToken cancellationToken = default)
        {
            // The search runs over the cached list of notes, cards and flash cards, rebuilt here
            // each time the search view opens, online or not.
            _containerService.Resolve<ISharedSearchService>().InitSearchDocuments();
            if (!_IsConnected())
            {
                return false;
            }
            var settings = _containerService.Resolve<ISettingsPlatformService>();
            DateTimeOffset? previous = null;
            // A missing or unreadable stored date leaves previous as null.
            if (DateTimeOffset.TryParse(await settings.GetPropertyToStringAsync(SettingsConstant.cCorpuslastDateTimeKey), CultureInfo.InvariantCulture, DateTimeStyles.None, out var stored))
            {
                previous = stored;
            }
            var userId = _containerService.Resolve<IHttpClientAccount>().UserID;
            var downloaded = await _blobFileSynchroAggregation.DownloadBlobUserCorpusAsync(userId, previous, cancellationToken);
            // When null comes back, the stored date stays unchanged.
            if (downloaded == null)
            {
                return false;
            }
            // The round-trip "o" format with the invariant culture keeps the offset and fractional
            // seconds, so the TryParse above reads the value back exactly.
            await settings.SetPropertyFromStringAsync(SettingsConstant.cCorpuslastDateTimeKey, downloaded.Value.ToString("o", CultureInfo.InvariantCulture));
            return true;
        }

        public async Task<bool> SynchronisationSharedWithMePagesViewAsync(SharedItemType type, string sharedId, CancellationToken cancellationToken)
        {
            if (!_IsConnected())
            {
                return false;
            }
            switch (type)
            {
                case SharedItemType.Note:
                    return await _blobFileSynchroAggregation.DownloadBlobFileForSharedNotePagesAsync(sharedId, cancellationToken);
                case SharedItemType.Card:
                    return await _blobFileSynchroAggregation.DownloadBlobFileForSharedCardPagesAsync(sharedId, cancellationToken);
                case SharedItemType.FlashCard:
                    return await _blobFileSynchroAggregation.DownloadBlobFileForSharedFlashCardPagesAsync(sharedId, cancellationToken);
                case SharedItemType.FlashCardDeck:
                    return await _blobFileSynchroAggregation.DownloadBlobFileForSharedFlashCardDeckPagesAsync(sharedId, cancellationToken);
                default:
                    return false;
            }
        }

        /// <summary>
        /// The item's blob list was read from its zip when the shared list was built.
        /// </summary>
        public async Task<bool> SynchronisationZipSharedWithMePagesViewAsync(SharedItemDTO shareItem, CancellationToken cancellationToken)
        {
            // A missing share item or zip description counts as nothing to sync.
            if (!_IsConnected() || shareItem?.SharingItemZipDTO == null)
            {
                return false;
            }
            // A null blob list is passed on as an empty list.
            return await _blobFileSynchroAggregation.DownloadBlobFileForSharedZipPagesAsync(shareItem.SharingItemZipDTO,
                shareItem.SharingItemZipDTO.FromContactId, shareItem.ListBlobImageId ?? new List<string>(), cancellationToken);
        }
    }
}
