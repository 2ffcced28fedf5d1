/*
 * Reads device setting rows through the Entity Framework context passed to the base class, and
 * stages changes to them there. The list methods return pages sorted by a date, and the lookups
 * fetch one row by key or by device UUID. Add, update and remove only stage changes in the
 * context, so nothing is written until that context is saved elsewhere. Every timestamp comes from
 * the caller, not the clock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using sync_shared.Domain.Repositories;
using sync_shared.Persistences.Contexts;
using sync_shared.Domain.Models;
using Microsoft.EntityFrameworkCore;
// for DateTime helpers
using sync_shared.Services.OpenAPI.v1;

namespace sync_shared.Persistence.Contexts.Repositories.Persistence {

	public class DeviceSettingRepository : BaseRepository, IDeviceSettingRepository {

		public DeviceSettingRepository (AppDbContext context) : base(context) {
			}

        /// <summary>
        /// Returns page number index of size range, newest first unless ascendant is true; for
        /// example index 2 with range 10 skips 20 rows and yields rows 21 to 30, or fewer at the
        /// end.
        /// </summary>
        public IEnumerable<DeviceSetting> ListOrderedByCreationDate(int index, int range, bool ascendant = false) {
            // This variable is typed IEnumerable, so the OrderBy, Skip and Take below bind to the
            // Enumerable methods and sort and page in memory when the caller enumerates the
            // result.
            IEnumerable<DeviceSetting> filteredElements = _context.DeviceSettings.AsNoTracking();
            if (filteredElements is null) return null;

            IEnumerable<DeviceSetting> orderedElements = null;
            if (!ascendant) {
                   orderedElements = filteredElements.OrderByDescending(p => p.CreationDate); }
            else {
                   orderedElements = filteredElements.OrderBy(p => p.CreationDate); }

            // fetch at most 'range' election from start of region requested
            return orderedElements.Skip(index * range).Take(range);
            }


        /// <summary>
        /// Same paging as ListOrderedByCreationDate, keyed on LastUpdatedDate.
        /// </summary>
        public IEnumerable<DeviceSetting> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false) {
            IEnumerable<DeviceSetting> filteredElements = _context.DeviceSettings.AsNoTracking();
            if (filteredElements is null) return null;

            IEnumerable<DeviceSetting> orderedElements = null;
            if (!ascendant) {
                   orderedElements = filteredElements.OrderByDescending(p => p.LastUpdatedDate); }
            else {
                   orderedElements = filteredElements.OrderBy(p => p.LastUpdatedDate); }

            // fetch at most 'range' election from start of region requested
            return orderedElements.Skip(index * range).Take(range);
            }



        // for test and debug
        public IEnumerable<string> ListAllIds() {
            return _context.DeviceSettings.Select(p => p.Id).AsNoTracking();
            }
           

        /// <summary>
        /// Returns the first row whose DeviceUUID matches exactly, or null; no order is applied, so
        /// if several rows share a UUID the one returned is not fixed.
        /// </summary>
        public DeviceSetting GetByDeviceId (string deviceid) {
            return _context.DeviceSettings.FirstOrDefault(p => p.DeviceUUID == deviceid);
            }


        public async Task<DeviceSetting> GetByIdAsync (string id) {
            // FindAsync checks entities already tracked by the context before querying by primary
            // key, and yields null when absent.
            return await _context.DeviceSettings.FindAsync(id); 
            }


        
        /// <summary>
        /// Adds a new entity built from the copy rather than the copy itself. A GUID string Id is
        /// assigned only when the copy has none, and both dates come from the arguments. Returns
        /// null for a null copy.
        /// </summary>
        public async Task<DeviceSetting> AddAsync(DeviceSetting copy, DateTimeOffset createdAt, DateTimeOffset updateAt) {

            if (copy is null) return null;

            var item = new DeviceSetting ((DeviceSettingDTO)copy);
                // Generate item id
                if (String.IsNullOrEmpty (copy.Id)) {
                    item.Id = Guid.NewGuid().ToString();
                    }

           item.CreationDate = createdAt;
           item.LastUpdatedDate = updateAt;

           await _context.DeviceSettings.AddAsync (item);
           return item;
            }


        /// <summary>
        /// Copies all settings and device fields onto the stored row, leaving Id and CreationDate
        /// unchanged; a null copy and an unknown id both yield null.
        /// </summary>
        public async Task<DeviceSetting> UpdateAsync(string id, DeviceSetting copy, DateTimeOffset updatedAt) {
            if (copy is null) return null;

           var item = await _context.DeviceSettings.FindAsync (id);
                if (item is object) {
                   item.IsWifiSynchronizationEnabled = copy.IsWifiSynchronizationEnabled;
                   item.IsNotificationEnabled = copy.IsNotificationEnabled;
                   item.IsSoundEnabled = copy.IsSoundEnabled;
                   item.SnoozeMinutes = copy.SnoozeMinutes;
                   item.IsGeolocationEnabled = copy.IsGeolocationEnabled;
                   item.IsNotesClassifiedByColor = copy.IsNotesClassifiedByColor;
                   item.IsCardsClassifiedByColor = copy.IsCardsClassifiedByColor;
                   item.IsFlashCardsClassifiedByColor = copy.IsFlashCardsClassifiedByColor;
                   item.IsCalendarEnabled = copy.IsCalendarEnabled;
                   item.IsScanReminderEnabled = copy.IsScanReminderEnabled;
                   item.ScanReminderDay = copy.ScanReminderDay;
                   item.ScanReminderHour = copy.ScanReminderHour;
                   item.ScanReminderMinute = copy.ScanReminderMinute;
                   item.DeviceUUID = copy.DeviceUUID;
                   item.Plateform = copy.Plateform;
                   item.OsVersion = copy.OsVersion;
                   item.Locale = copy.Locale;
                   item.Brand = copy.Brand;
                   item.Model = copy.Model;
                   item.ScreenSize = copy.ScreenSize;
                   item.MeldazaVersion = copy.MeldazaVersion;
                   item.NoteRevisionTerms = copy.NoteRevisionTerms;
                   item.CardRevisionTerms = copy.CardRevisionTerms;
                   // date related
                   item.LastUpdatedDate = updatedAt;

                    _context.DeviceSettings.Update (item);
                    }
            return item;
           
            }


        public async Task<DeviceSetting> RemoveAsync(string id) {
          // Stages deletion and returns the row, or returns null and changes nothing when no row
          // has this id.
          var item = await _context.DeviceSettings.FindAsync(id);
                if (item is object) {
                   _context.DeviceSettings.Remove (item);
                  }
             return item;
             }


		}
	}
