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
    /// The NoteFolder table: its local rows, each change tracked, and its sync with the server.
    /// </summary>
    public class NoteFolderService : TableSyncService<NoteFolder, INoteFolderRepository>, INoteFolderService
    {
        public NoteFolderService(AppDbStore _dbStore, IHttpClientAccount httpClientAccount)
            : base(_dbStore, httpClientAccount, context => new NoteFolderRepository(context), new NoteFolderRemoteRepository(DataServiceUrl, httpClientAccount))
        {
        }

        public IEnumerable<NoteFolder> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            return _repository.ListOrderedByUpdatedDate(index, range, ascendant);
        }

        public IEnumerable<NoteFolder> ListNotOrderedAfterAnUpdatedDate(DateTimeOffset startDate, bool trash = false)
        {
            return _repository.ListNotOrderedAfterAnUpdatedDate(startDate, trash);
        }

        public IEnumerable<NoteFolder> ListNotOrderedParentNoteFolders()
        {
            return _repository.ListNotOrderedParentNoteFolders();
        }

        public IEnumerable<NoteFolder> ListNotOrdereredSubNoteFolders(string parentId)
        {
            return _repository.ListNotOrdereredSubNoteFolders(parentId);
        }

        public IEnumerable<NoteFolder> ListNotOrderedParentColorNoteFolders()
        {
            return _repository.ListNotOrderedParentColorNoteFolders();
        }

        public IEnumerable<NoteFolder> ListNotOrderedByNoteEvent(string noteeventid, bool trash = false)
        {
            return _repository.ListNotOrderedByNoteEvent(noteeventid, trash);
        }

        public IEnumerable<NoteFolder> ListAllTitles(DateTimeOffset startDate, int range)
        {
            return _repository.ListAllTitles(startDate, range);
        }

        public async Task<NoteFolder> GetAnyNoteEventAsync(string noteeventid)
        {
            return await _repository.GetAnyNoteEventAsync(noteeventid);
        }

        public async Task<NoteFolder> FindByColorAsync(int color)
        {
            return await _repository.FindByColorAsync(color);
        }

        public async Task<NoteFolder> FindByTitleAsync(string title)
        {
            return await _repository.FindByTitleAsync(title);
        }
    }
}
