/*
 * Lists, finds and stages changes to note events through the app's Entity Framework context. Paged
 * lists sort by creation or last update date. A range query filters on user and appointment flags
 * and on the event dates. Added and updated events get their CreationDate and LastUpdatedDate from
 * the caller. Add, update and remove only mark entities on the context, and the changes reach the
 * database only when SaveChanges is called on it.
 */
namespace sync_shared.Persistence.Contexts.Repositories.Persistence
{
    using Microsoft.EntityFrameworkCore;
    using sync_shared.Domain.Models;
    using sync_shared.Domain.Repositories;
    using sync_shared.Persistences.Contexts;
    using sync_shared.Services.OpenAPI.v1;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    public class NoteEventRepository : BaseRepository, INoteEventRepository
    {
        public NoteEventRepository(AppDbContext context) : base(context)
        {
        }

        /// <summary>
        /// Returns one zero-based page of events, newest creation first unless ascendant is true;
        /// sorting and paging run in memory. Example: index 1 and range 5 yield the 6th to 10th.
        /// </summary>
        public IEnumerable<NoteEvent> ListOrderedByCreationDate(int index, int range, bool ascendant = false)
        {
            IEnumerable<NoteEvent> items = _context.NoteEvents.AsNoTracking();
            if (items == null) { return null; }

            IEnumerable<NoteEvent> items1 = null;

            if (!ascendant)
            {
                items1 = items.OrderByDescending(p => p.CreationDate);
            }
            else
            {
                items1 = items.OrderBy(p => p.CreationDate);
            }
            return items1.Skip(index * range).Take(range);
        }

        /// <summary>
        /// Same paging as ListOrderedByCreationDate, but sorted by LastUpdatedDate.
        /// </summary>
        public IEnumerable<NoteEvent> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            IEnumerable<NoteEvent> items = _context.NoteEvents.AsNoTracking();
            if (items == null) { return null; }

            IEnumerable<NoteEvent> items1 = null;

            if (!ascendant)
            {
                items1 = items.OrderByDescending(p => p.LastUpdatedDate);
            }
            else
            {
                items1 = items.OrderBy(p => p.LastUpdatedDate);
            }
            return items1.Skip(index * range).Take(range);
        }

        /// <summary>
        /// Keeps events whose flags match and that lie wholly inside [startDate, endDate]. Example:
        /// for the range 09:00 to 17:00, an event from 08:30 to 10:00 is dropped, and one from
        /// 09:00 to 17:00 is kept. The flag filter runs in the database, and the date filter runs
        /// in memory on tracked entities.
        /// </summary>
        public IEnumerable<NoteEvent> ListNotOrderedInDateRange(DateTimeOffset startDate, DateTimeOffset endDate,
            bool isuser, bool isappointment)
        {
            IEnumerable<NoteEvent> items = _context.NoteEvents.Where(p => p.IsUserEvent == isuser && p.IsAnAppointment == isappointment);
            return items.Where(p => startDate <= p.StartDate && p.EndDate <= endDate);
        }

        public IEnumerable<string> ListAllIds()
        {
            return _context.NoteEvents.AsNoTracking().Select(p => p.Id);
        }

        public async Task<NoteEvent> GetByIdAsync(string id)
        {
            return await _context.NoteEvents.FindAsync(id);
        }

        public async Task<NoteEvent> AddAsync(NoteEvent copy, DateTimeOffset createdAt, DateTimeOffset updateAt)
        {
            if (copy == null) {  return null; }

            // A new Guid string Id is set only when copy has none. The creation and update dates
            // always come from the arguments.
            var item = new NoteEvent((NoteEventDTO)copy);

            if (string.IsNullOrEmpty(copy.Id))
            {
                item.Id = Guid.NewGuid().ToString();
            }
            
            item.CreationDate = createdAt;
            item.LastUpdatedDate = updateAt;

            await _context.NoteEvents.AddAsync(item);
            return item;

        }

        public async Task<NoteEvent> UpdateAsync(string id, NoteEvent copy, DateTimeOffset updatedAt)
        {
            if (copy == null) { return null; }

            // Overwrites the listed fields from copy, keeping Id and CreationDate. Returns null,
            // with nothing changed, when the id is not found.
            var item = await _context.NoteEvents.FindAsync(id);
            if (item != null)
            {
                item.Title = copy.Title;
                item.Attendees = copy.Attendees;
                item.Place = copy.Place;
                item.StartDate = copy.StartDate;
                item.EndDate = copy.EndDate;
                item.IsNotified = copy.IsNotified;
                item.IsUserEvent = copy.IsUserEvent;
                item.IsRecurrentEvent = copy.IsRecurrentEvent;
                item.ColorValue = copy.ColorValue;
                item.AlertDelayMinutes = copy.AlertDelayMinutes;
                item.IsAnAppointment = copy.IsAnAppointment;
                item.MobileCalendarId = copy.MobileCalendarId;
                item.MobilelEventId = copy.MobilelEventId;
                

                item.LastUpdatedDate = updatedAt;
                _context.NoteEvents.Update(item);
            }
            return item;

        }

        public async Task<NoteEvent> RemoveAsync(string id)
        {
            // Returns the removed event, or null when the id is not found.
            var item = await _context.NoteEvents.FindAsync(id);
            if (item != null)
            {
                _context.NoteEvents.Remove(item);
            }
            return item;
        }
    }
}
