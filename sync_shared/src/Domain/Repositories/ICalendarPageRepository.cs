/*
 * Declares local storage access for CalendarPage items on top of ITableRepository<CalendarPage>:
 * paged and unpaged date ordering, queries under a parent id by start date, date window or month,
 * reminder listing, lookups by alert or page id, counting, and async add, update and remove.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using sync_shared.Domain.Models;

namespace sync_shared.Domain.Repositories
{
    public interface ICalendarPageRepository : ITableRepository<CalendarPage>
    {
        IEnumerable<CalendarPage> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        /// <summary>
        /// includeTrash defaults to true here, whereas the trash flags on the count and
        /// last-created lookups below default to false.
        /// </summary>
        IEnumerable<CalendarPage> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false, bool includeTrash = true);
        IEnumerable<CalendarPage> ListOrderedByStartDateFromParentId(string id, bool trash);
        IEnumerable<CalendarPage> ListOrderedInDateRangeFromParentId(string id, DateTimeOffset startDate, DateTimeOffset endDate, bool trash);
        /// <summary>
        /// The month is passed as an int together with the parent id and trash flag.
        /// </summary>
        IEnumerable<CalendarPage> ListOrderedInAMonthFromParentId(string id, int month, bool trash);
        /// <summary>
        /// Overload of the paged ListOrderedByCreationDate; passing a single bool selects this
        /// version.
        /// </summary>
        IEnumerable<CalendarPage> ListOrderedByCreationDate(bool trash);
        IEnumerable<CalendarPage> ListOrderedByCreationDateWithReminders();
        IEnumerable<CalendarPage> ListNotOrderedInDateRangeFromParentId(string id, DateTimeOffset startDate, DateTimeOffset endDate, bool trash);


        /// <summary>
        /// Returns the page itself rather than a Task, so callers use the result without awaiting
        /// it.
        /// </summary>
        CalendarPage GetByAlertIdAsync(string alertid);
        /// <summary>
        /// Also returns the page directly, not a Task; it takes a start date and parent id, and
        /// trash defaults to false.
        /// </summary>
        CalendarPage GetAnyLastCreatedAsync(DateTimeOffset startDate, string parentId, bool trash = false);
        int AllCount(bool trash = false);
        IEnumerable<string> ListAllIds();

        Task<CalendarPage> GetByIdAsync(string id);
        /// <summary>
        /// Looks a page up by both a string id and an int pageid.
        /// </summary>
        Task<CalendarPage> GetByPageIdAsync(string id, int pageid);

        Task<CalendarPage> AddAsync(CalendarPage copy, DateTimeOffset createdAt, DateTimeOffset updateAt);
        Task<CalendarPage> UpdateAsync(string id, CalendarPage copy, DateTimeOffset updatedAt);
        Task<CalendarPage> RemoveAsync(string id);
    }
}
