using http_shared.Domain.Services;
using sync_shared.Domain.Models;
using sync_shared.Domain.Repositories;
using sync_shared.Domain.Services;
using sync_shared.Persistence.Contexts.Repositories.Persistence;
using sync_shared.Persistence.Remote;
using sync_shared.Persistences;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Services
{
    /// <summary>
    /// The FlashCardFolder table: its local rows, each change tracked, and its sync with the server.
    /// </summary>
    public class FlashCardFolderService : TableSyncService<FlashCardFolder, IFlashCardFolderRepository>, IFlashCardFolderService
    {
        /// <summary>
        /// DataServiceUrl must be static because it is read in the base-constructor call. The
        /// remote repository is created once for each instance, and the lambda builds a local
        /// repository for each context.
        /// </summary>
        public FlashCardFolderService(AppDbStore _dbStore, IHttpClientAccount httpClientAccount)
            : base(_dbStore, httpClientAccount, context => new FlashCardFolderRepository(context), new FlashCardFolderRemoteRepository(DataServiceUrl, httpClientAccount))
        {
        }

        public IEnumerable<FlashCardFolder> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            return _repository.ListOrderedByUpdatedDate(index, range, ascendant);
        }

        /// <summary>
        /// trash defaults to false, so callers must ask explicitly for trashed folders.
        /// </summary>
        public IEnumerable<FlashCardFolder> ListNotOrderedAfterAnUpdatedDate(DateTimeOffset startDate, bool trash = false)
        {
            return _repository.ListNotOrderedAfterAnUpdatedDate(startDate, trash);
        }

        public IEnumerable<FlashCardFolder> ListNotOrderedParentFlashCardFolders()
        {
            return _repository.ListNotOrderedParentFlashCardFolders();
        }

        public IEnumerable<FlashCardFolder> ListNotOrderedSubFlashCardFolders(string parentId)
        {
            return _repository.ListNotOrderedSubFlashCardFolders(parentId);
        }

        public IEnumerable<FlashCardFolder> ListOrderedByCreationDateWithReminders()
        {
            return _repository.ListOrderedByCreationDateWithReminders();
        }

        public IEnumerable<FlashCardFolder> ListNotOrderedParentColorFlashCardFolders()
        {
            return _repository.ListNotOrderedParentColorFlashCardFolders();
        }

        public IEnumerable<FlashCardFolder> ListNotOrderedByNoteEvent(string noteeventid, bool trash = false)
        {
            return _repository.ListNotOrderedByNoteEvent(noteeventid, trash);
        }

        public async Task<FlashCardFolder> GetAnyRevisedAsync()
        {
            return await _repository.GetAnyRevisedAsync();
        }

        /// <summary>
        /// Runs the same repository query as ListOrderedByCreationDateWithReminders, so both return
        /// the same rows.
        /// </summary>
        public IEnumerable<FlashCardFolder> ListOrderedWithReminders()
        {
            return _repository.ListOrderedByCreationDateWithReminders();
        }

        public async Task<FlashCardFolder> GetAnyNoteEventAsync(string noteeventid)
        {
            return await _repository.GetAnyNoteEventAsync(noteeventid);
        }

        /// <summary>
        /// color is passed as a raw int, and the awaited result, null included, is returned
        /// unchanged.
        /// </summary>
        public async Task<FlashCardFolder> FindByColorAsync(int color)
        {
            return await _repository.FindByColorAsync(color);
        }

        /// <summary>
        /// Synchronous despite the name: it returns the folder directly.
        /// </summary>
        public FlashCardFolder GetByAlertIdAsync(string alertid)
        {
            return _repository.GetByAlertIdAsync(alertid);
        }
    }
}
