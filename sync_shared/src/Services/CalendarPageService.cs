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
    /// The CalendarPage table: its local rows, each change tracked, and its sync with the server.
    /// </summary>
    public class CalendarPageService : TableSyncService<CalendarPage, ICalendarPageRepository>, ICalendarPageService
    {
        /// <summary>
        /// DataServiceUrl is read in the base-constructor call, so it must be static. The lambda
        /// gives each context its own local repository, while the remote repository is created once
        /// for this instance.
        /// </summary>
        public CalendarPageService(AppDbStore _dbStore, IHttpClientAccount httpClientAccount)
            : base(_dbStore, httpClientAccount, context => new CalendarPageRepository(context), new CalendarPageRemoteRepository(DataServiceUrl, httpClientAccount))
        {
        }

        /// <summary>
        /// includeTrash defaults to true, so trashed pages are included unless the caller says
        /// otherwise. The trash flags elsewhere in this class default to false or have no default.
        /// </summary>
        public IEnumerable<CalendarPage> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false, bool includeTrash = true)
        {
            return _repository.ListOrderedByUpdatedDate(index, range, ascendant, includeTrash);
        }

        public IEnumerable<CalendarPage> ListOrderedByStartDateFromParentId(string id, bool trash)
        {
            return _repository.ListOrderedByStartDateFromParentId(id, trash);
        }

        public IEnumerable<CalendarPage> ListOrderedInDateRangeFromParentId(string id, DateTimeOffset startDate, DateTimeOffset endDate, bool trash = false)
        {
            return _repository.ListOrderedInDateRangeFromParentId(id, startDate, endDate, trash);
        }

        /// <summary>
        /// month is forwarded as a bare int, with no range check here.
        /// </summary>
        public IEnumerable<CalendarPage> ListOrderedInAMonthFromParentId(string id, int month, bool trash = false)
        {
            return _repository.ListOrderedInAMonthFromParentId(id, month, trash);
        }

        public IEnumerable<CalendarPage> ListOrderedByCreationDate(bool trash = false)
        {
            return _repository.ListOrderedByCreationDate(trash);
        }

        public int AllCount(bool trash = false)
        {
            return _repository.AllCount(trash);
        }

        public IEnumerable<CalendarPage> ListOrderedByCreationDateWithReminders()
        {
            return _repository.ListOrderedByCreationDateWithReminders();
        }

        public IEnumerable<CalendarPage> ListNotOrderedInDateRangeFromParentId(string id, DateTimeOffset startDate, DateTimeOffset endDate, bool trash)
        {
            return _repository.ListNotOrderedInDateRangeFromParentId(id, startDate, endDate, trash);
        }

        /// <summary>
        /// Synchronous despite the name: it returns the page itself, not a Task.
        /// </summary>
        public CalendarPage GetByAlertIdAsync(string alertid)
        {
            return _repository.GetByAlertIdAsync(alertid);
        }

        /// <summary>
        /// Synchronous despite the name. parentId and startDate are forwarded unchanged.
        /// </summary>
        public CalendarPage GetAnyLastCreatedAsync(DateTimeOffset startDate, string parentId, bool trash = false)
        {
            return _repository.GetAnyLastCreatedAsync(startDate, parentId, trash);
        }

        /// <summary>
        /// The awaited result, null included, is returned unchanged.
        /// </summary>
        public async Task<CalendarPage> GetByPageIdAsync(string id, int pageid)
        {
            return await _repository.GetByPageIdAsync(id, pageid);
        }
    }
}
