using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using sync_shared.Domain.Models;
using sync_shared.Domain.Repositories;
using sync_shared.Persistences.Contexts;

namespace sync_shared.Persistence.Contexts.Repositories.Persistence {

    /// <summary>
    /// Class GlobalNotificationRepository
    /// </summary>
    public class GlobalNotificationRepository : BaseRepository, IGlobalNotificationRepository {

        /// <summary>
        /// GlobalNotificationRepository constructor.
        /// </summary>
        /// <param name="context"></param>
        public GlobalNotificationRepository(AppDbContext context) : base(context) {

        }

        /// <summary>
        /// Get GlobalNotifications with base order by creation date
        /// </summary>
        /// <param name="index"></param>
        /// <param name="range"></param>
        /// <param name="ascendant"></param>
        /// <returns></returns>
        public IEnumerable<GlobalNotification> ListOrderedByCreationDate(int index, int range, bool ascendant = false) {
            /* read from database */
            IEnumerable<GlobalNotification> data = _context.GlobalNotifications.AsNoTracking();
            // The set is never null after AsNoTracking; notices have no trash state, so all rows
            // are included.
            if (data == null) return null;

            IEnumerable<GlobalNotification> collection = null;

            /* filter */
            if (ascendant == false) collection = data.OrderByDescending(p => p.CreationDate);
                else collection = data.OrderBy(p => p.CreationDate);

            // Paging is zero-based and runs in memory after the full ordered read: index 1 with
            // range 10 returns rows 11 to 20.
            return collection.Skip(index * range).Take(range);
        }

        /// <summary>
        /// Get GlobalNotifications ordered by updated date
        /// </summary>
        /// <param name="index"></param>
        /// <param name="range"></param>
        /// <param name="ascendant"></param>
        /// <returns></returns>
        public IEnumerable<GlobalNotification> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false) {

            /* read from database */
            IEnumerable<GlobalNotification> data = _context.GlobalNotifications.AsNoTracking();
            if (data == null) return null;

            IEnumerable<GlobalNotification> collection = null;

            /* filter */
            if (ascendant == false) collection = data.OrderByDescending(p => p.LastUpdatedDate);
                else collection = data.OrderBy(p => p.LastUpdatedDate);

            // Same paging as the creation-date list, keyed on the last update time.
            return collection.Skip(index * range).Take(range);
        }

        /// <summary>
        /// Get GlobalNotifications ordered by expiration date
        /// </summary>
        /// <param name="index"></param>
        /// <param name="range"></param>
        /// <param name="ascendant"></param>
        /// <returns></returns>
        public IEnumerable<GlobalNotification> ListOrderedByExpirationDate(int index, int range, bool ascendant = false) {
            /* read from database */
            IEnumerable<GlobalNotification> data = _context.GlobalNotifications.AsNoTracking();
            if (data == null) return null;

            IEnumerable<GlobalNotification> collection = null;
            
            /* filter */
            if (ascendant == false) collection = data.OrderByDescending(p => p.ExpirationDate);
                else collection = data.OrderBy(p => p.ExpirationDate);

            // Same paging; rows with a null ExpirationDate, if the type allows it, sort first in
            // ascending order and last in descending order.
            return collection.Skip(index * range).Take(range);
        }

        /// <summary>
        /// Get GlobalNotifications list only with Ids
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> ListAllIds() {

            /* read from database */
            return _context.GlobalNotifications.AsNoTracking()
                .Select(p => p.Id);
        }

        /// <summary>
        /// Get an GlobalNotification by id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<GlobalNotification> GetByIdAsync(string id) {
            // Returns a tracked entity, or null when the id is unknown.
            return await _context.GlobalNotifications.FindAsync(id);
        }

        /// <summary>
        /// Create an GlobalNotification.
        /// </summary>
        /// <param name="copy"></param>
        /// <param name="createdAt"></param>
        /// <param name="updateAt"></param>
        /// <returns></returns>
        public async Task<GlobalNotification> AddAsync(GlobalNotification copy, 
            DateTimeOffset createdAt, DateTimeOffset updateAt) {

            /* Add to database */ 
            if (copy == null) return null;

            var item = new GlobalNotification(copy);
            // An empty or null Id gets a new GUID string; otherwise the caller's Id is kept, which
            // lets synced records keep the ids they came with.
            if (String.IsNullOrEmpty(copy.Id) == true) item.Id = Guid.NewGuid().ToString();
            item.CreationDate = createdAt;
            item.LastUpdatedDate = updateAt;
            // The insert is staged only and becomes persistent when the context saves.
            await _context.GlobalNotifications.AddAsync(item);
            return item;
        }

        /// <summary>
        /// Modify an GlobalNotification.
        /// </summary>
        /// <param name="id"></param>
        /// <param name="copy"></param>
        /// <param name="updatedAt"></param>
        /// <returns></returns>
        public async Task<GlobalNotification> UpdateAsync(string id, GlobalNotification copy, DateTimeOffset updatedAt) {
            if (copy == null) return null;

            // An unknown id returns null; CreationDate and Id are never changed by an update.
            var data = await _context.GlobalNotifications.FindAsync(id);
            if (data != null) {
                /* update fields */
                data.Title = copy.Title;
                data.Sentence = copy.Sentence;
                data.Locale = copy.Locale;
                data.ArticleDate = copy.ArticleDate;
                data.ExpirationDate = copy.ExpirationDate;
                data.LinkUrl = copy.LinkUrl;
                data.ProfileOption = copy.ProfileOption;
                data.ProfileAgeOption = copy.ProfileAgeOption;
                data.ProfileProOption = copy.ProfileProOption;
                data.BlobThumbnailId = copy.BlobThumbnailId;
                // The update time comes from the caller rather than the clock, so synced records
                // keep their source timestamps.
                data.LastUpdatedDate = updatedAt;
                _context.GlobalNotifications.Update(data);
            }
            return data;
        }

        /// <summary>
        /// Remove an GlobalNotification by id.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task<GlobalNotification> RemoveAsync(string id) {
            var data = await _context.GlobalNotifications.FindAsync(id);
            if (data != null) {
                // The delete is staged and the removed entity is returned; it returns null when
                // the id does not exist.
                _context.GlobalNotifications.Remove(data);
            }
            return data;
        }

    } /* End GlobalNotification Repository */

} /* End Namespace */
