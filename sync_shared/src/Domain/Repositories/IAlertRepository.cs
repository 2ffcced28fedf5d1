/*
 * Declares local storage access for Alert items on top of ITableRepository<Alert>: date-ordered
 * paging, queries by date window or by next alarm, id listing, and async get, add, update and
 * remove.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using sync_shared.Domain.Models;

namespace sync_shared.Domain.Repositories
{
    public interface IAlertRepository : ITableRepository<Alert>
    {
        IEnumerable<Alert> ListOrderedByCreationDate(int index, int range, bool ascendant = false);        
        IEnumerable<Alert> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);

        /// <summary>
        /// Takes both a start and an end bound, while the two next-alarm queries below take a
        /// single date.
        /// </summary>
        IEnumerable<Alert> ListNotOrderedInDateRange(DateTimeOffset startDate, DateTimeOffset endDate);
        IEnumerable<Alert> ListOrderedNextAlarmDate(DateTimeOffset startDate);
        IEnumerable<Alert> ListOrderedNextAlarm(DateTimeOffset date);
        IEnumerable<string> ListAllIds();

        Task<Alert> GetByIdAsync(string id);

        /// <summary>
        /// Creation and update timestamps are separate arguments, so the caller supplies both
        /// values.
        /// </summary>
        Task<Alert> AddAsync(Alert copy, DateTimeOffset createdAt, DateTimeOffset updateAt);
        Task<Alert> UpdateAsync(string id, Alert copy, DateTimeOffset updatedAt);
        Task<Alert> RemoveAsync(string id);
    }
}
