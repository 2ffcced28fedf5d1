using http_shared.Domain.Services;
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Search;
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
    /// The Note table: its local rows, each change tracked, and its sync with the server.
    /// </summary>
    public class NoteService : TableSyncService<Note, INoteRepository>, INoteService
    {
        public NoteService(AppDbStore _dbStore, IHttpClientAccount httpClientAccount)
            : base(_dbStore, httpClientAccount, context => new NoteRepository(context), new NoteRemoteRepository(DataServiceUrl, httpClientAccount))
        {
        }

        public IEnumerable<Note> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false, bool includeTrash = true)
        {
            return _repository.ListOrderedByUpdatedDate(index, range, ascendant, includeTrash);
        }

        public IEnumerable<Note> ListByParentId(string id, bool trash = false)
        {
            return _repository.ListByParentIdAsync(id, trash);
        }

        public IEnumerable<Note> ListOrderedByCreationDateDesc(bool trash)
        {
            return _repository.ListOrderedByCreationDateDesc(trash);
        }

        public IEnumerable<Note> ListAllTitles(DateTimeOffset startDate, int range)
        {
            return _repository.ListAllTitles(startDate, range);
        }

        public IEnumerable<Note> ListNotOrderedByNoteEvent(string noteeventid, bool trash = false)
        {
            return _repository.ListNotOrderedByNoteEvent(noteeventid, trash);
        }

        public IEnumerable<SearchItem> ListAllForSearch()
        {
            return _repository.ListAllForSearch();
        }

        public int AllCount(bool trash = false)
        {
            return _repository.AllCount(trash);
        }

        public int AllCount(string folderid, bool trash = false)
        {
            return _repository.AllCount(folderid, trash);
        }

        public async Task<Note> GetAnyActiveAsync()
        {
            return await _repository.GetAnyActiveAsync();
        }

        public async Task<Note> GetAnyRevisedAsync()
        {
            return await _repository.GetAnyRevisedAsync();
        }

        public async Task<Note> GetAnyNoteEventAsync(string noteeventid)
        {
            return await _repository.GetAnyNoteEventAsync(noteeventid);
        }

        public async Task<Note> GetAnyLastCreatedAsync(DateTimeOffset startDate, string parentId = null, bool trash = false)
        {
            return await _repository.GetAnyLastCreatedAsync(startDate, parentId, trash);
        }

        public async Task<Note> GetByNoteIdAsync(string folderid, string id)
        {
            return await _repository.GetByNoteIdAsync(folderid, id);
        }
    }
}
