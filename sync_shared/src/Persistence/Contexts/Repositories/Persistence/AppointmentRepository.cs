/*
 * Lists, fetches, adds, updates and removes Appointment rows through the context inherited from
 * BaseRepository, with the same paging and save-later staging as the alert repository. A set
 * DeletedDate marks an appointment as trashed. The calendar-page query picks trashed or live rows,
 * and UpdateAsync copies DeletedDate, so an update can move a row in or out of the trash.
 */
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using sync_shared.Domain.Models;
using sync_shared.Domain.Repositories;
using sync_shared.Persistences.Contexts;

namespace sync_shared.Persistence.Contexts.Repositories.Persistence
{
    public class AppointmentRepository : BaseRepository, IAppointmentRepository
    {
        public AppointmentRepository(AppDbContext context) : base(context)
        {
        }
        /// <summary>
        /// Pages are zero-based: index 0 with range 25 returns the first 25 appointments, newest
        /// first unless ascendant is true. Sorting and paging run in memory over every row.
        /// </summary>
        public IEnumerable<Appointment> ListOrderedByCreationDate(int index, int range, bool ascendant = false)
        {
            IEnumerable<Appointment> resou = _context.Appointments.AsNoTracking();
            if (resou == null)
                return null;
            IEnumerable<Appointment> returnObject = null;
            if (!ascendant)
            {
                returnObject = resou.OrderByDescending(p => p.CreationDate);
            }
            else
            {
                returnObject = resou.OrderBy(p => p.CreationDate);
            }
            return returnObject.Skip(index * range).Take(range);
        }

        /// <summary>
        /// Same paging as above, keyed on LastUpdatedDate.
        /// </summary>
        public IEnumerable<Appointment> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            IEnumerable<Appointment> resou = _context.Appointments.AsNoTracking();
            if (resou == null)
                return null;
            IEnumerable<Appointment> returnObject = null;
            if (!ascendant)
            {
                returnObject = resou.OrderByDescending(p => p.LastUpdatedDate);
            }
            else
            {
                returnObject = resou.OrderBy(p => p.LastUpdatedDate);
            }
            return returnObject.Skip(index * range).Take(range);
        }

        /// <summary>
        /// Returns appointments on one calendar page that lie wholly inside the range, with both
        /// ends inclusive. With 09:00–17:00, an 08:30–09:30 appointment is excluded while one from
        /// 09:00 to 17:00 is kept.
        /// </summary>
        public IEnumerable<Appointment> ListNotOrderedInDateRange(string calendarpageid, DateTimeOffset startDate, DateTimeOffset endDate, bool trash)
        {
            IEnumerable<Appointment> listEv = null;
            // trash true selects rows with a DeletedDate set, and false selects rows without one.
            // The page filter runs in the database.
            if (trash) {
                listEv = _context.Appointments.Where(p => p.DeletedDate != null && p.CalendarPageId == calendarpageid);
            }
            else
            {
                listEv = _context.Appointments.Where(p => p.DeletedDate == null && p.CalendarPageId == calendarpageid);
            }

            // listEv is typed IEnumerable, so this date filter runs in memory over the page's
            // rows.
            return listEv.Where(p => startDate <= p.StartDate && p.EndDate <= endDate);
        }

        public IEnumerable<String> ListAllIds()
        {
            // Stays an IQueryable, so only the Id column is fetched.
            return _context.Appointments.Select(p => p.Id).AsNoTracking();
        }

        public async Task<Appointment> GetByIdAsync(string id)
        {
            return await _context.Appointments.FindAsync(id);
        }

        /// <summary>
        /// A null copy yields null. A null or empty Id becomes a new GUID string, and the two
        /// timestamps are set from the arguments.
        /// </summary>
        public async Task<Appointment> AddAsync(Appointment copy, DateTimeOffset createdAt, DateTimeOffset updateAt)
        {
            if (copy == null)
                return null;

            var appointment = new Appointment(copy);

            if (String.IsNullOrEmpty(copy.Id))
            {
                appointment.Id = Guid.NewGuid().ToString();
            }
            appointment.CreationDate = createdAt;
            appointment.LastUpdatedDate = updateAt;

            await _context.Appointments.AddAsync(appointment);
            return appointment;
        }

        public async Task<Appointment> UpdateAsync(string id, Appointment copy, DateTimeOffset updatedAt)
        {
            // This check runs before the lookup, so a null copy returns null even for an existing
            // id. An unknown id also returns null.
            if(copy == null)
                return null;

            var appointment = await _context.Appointments.FindAsync(id);

            if (appointment != null)
            {
                appointment.StartDate = copy.StartDate;
                appointment.EndDate = copy.EndDate;
                appointment.Top = copy.Top; 
                appointment.Bottom = copy.Bottom;
                appointment.Left = copy.Left;
                appointment.Right = copy.Right;
                appointment.ColorValue = copy.ColorValue;
                appointment.AlertDelayMinutes = copy.AlertDelayMinutes;
                appointment.DeletedDate = copy.DeletedDate;
                appointment.CalendarPageId = copy.CalendarPageId;
                appointment.AlertId = copy.AlertId;
                appointment.LastUpdatedDate = updatedAt;

                _context.Appointments.Update(appointment);
            }


            return appointment;
        }

        /// <summary>
        /// Returns the appointment marked for removal, or null for an unknown id. The row goes when
        /// the context saves.
        /// </summary>
        public async Task<Appointment> RemoveAsync(string id)
        {
            var appointment = await _context.Appointments.FindAsync(id);

            if (appointment != null)
            {
                _context.Appointments.Remove(appointment);
            }

            return appointment;
        }
    }
}
