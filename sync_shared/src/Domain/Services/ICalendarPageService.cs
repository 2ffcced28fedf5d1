/*
 * Declares the application-facing operations on CalendarPage items. Listings can be paged, scoped
 * to a parent id and bounded by a date range or a month, and a count and a reminder listing are
 * also offered. Lookups by alert id and by last creation return directly, while lookups by id and
 * by id plus page id return Tasks. Writes take no timestamps, and the shared sync members follow.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using sync_shared.Domain.Models;

namespace sync_shared.Domain.Services
{
    public interface ICalendarPageService
    {
        IEnumerable<CalendarPage> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<CalendarPage> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false, bool includeTrash = true);
        IEnumerable<CalendarPage> ListOrderedByStartDateFromParentId(string id, bool trash);
        IEnumerable<CalendarPage> ListOrderedInDateRangeFromParentId(string id, DateTimeOffset startDate, DateTimeOffset endDate, bool trash = false);
        /// <summary>
        /// month is a plain int rather than a date, and trash defaults to false.
        /// </summary>
        IEnumerable<CalendarPage> ListOrderedInAMonthFromParentId(string id, int month, bool trash = false);
        /// <summary>
        /// This overload's only flag is trash, not the ascendant flag of the paged overload above.
        /// </summary>
        IEnumerable<CalendarPage> ListOrderedByCreationDate(bool trash = false);
        int AllCount(bool trash = false);
        IEnumerable<CalendarPage> ListOrderedByCreationDateWithReminders();
        IEnumerable<CalendarPage> ListNotOrderedInDateRangeFromParentId(string id, DateTimeOffset startDate, DateTimeOffset endDate, bool trash);
        /// <summary>
        /// Returns CalendarPage directly rather than a Task, so it is called without await.
        /// </summary>
        CalendarPage GetByAlertIdAsync(string alertid);
        /// <summary>
        /// Also synchronous; parentId is required here, unlike the optional parentId on the card
        /// service's equivalent.
        /// </summary>
        CalendarPage GetAnyLastCreatedAsync(DateTimeOffset startDate, string parentId, bool trash = false);
        Task<CalendarPage> GetByIdAsync(string id);
        /// <summary>
        /// Takes both a string id and an int page id, and both are required.
        /// </summary>
        Task<CalendarPage> GetByPageIdAsync(string id, int pageid);
        Task<CalendarPage> AddAsync(CalendarPage item);
        Task<CalendarPage> UpdateAsync(string id, CalendarPage copy);
        Task<CalendarPage> DeleteAsync(string id);


        bool HasPendingOperations();
        Task<bool> HasRemotePendingOperations();
        Task<bool> SyncTableAsync(int range, TimeSpan delay, CancellationToken token = default(CancellationToken));
        Task<bool> ResetTableSynchronisation();
    }
}
