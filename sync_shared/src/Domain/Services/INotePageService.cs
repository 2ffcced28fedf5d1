/*
 * Declares note page access built on ISyncService. It lists pages paged by creation or updated
 * date, by parent id, with reminders, or matching integer page and paper ids, and offers async
 * get, add, update and delete by id.
 */
using sync_shared.Domain.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace sync_shared.Domain.Services
{
    public interface INotePageService : ISyncService
    {
        IEnumerable<NotePage> ListOrderedByCreationDate(int index, int range, bool ascendant = false);
        IEnumerable<NotePage> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false);
        IEnumerable<NotePage> ListOrderedByPageFromParentId(string id, bool trash = false);
        IEnumerable<NotePage> ListOrderedByCreationDateWithReminders();
        IEnumerable<NotePage> ListByPageAndPaperIds(int pageid, int paperid);

        /// <summary>
        /// Returns NotePage directly, not a Task, despite the Async suffix.
        /// </summary>
        NotePage GetByAlertIdAsync(string alertid);
        Task<NotePage> GetByIdAsync(string id);

        Task<NotePage> AddAsync(NotePage item);

        Task<NotePage> UpdateAsync(string id, NotePage copy);

        Task<NotePage> DeleteAsync(string id);

    }
}
