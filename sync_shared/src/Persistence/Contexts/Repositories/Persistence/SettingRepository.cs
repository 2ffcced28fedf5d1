/*
 * Keeps key/value Setting rows keyed by KeyId. Adds, updates and removals are staged on the
 * context from BaseRepository until the caller saves it.
 */
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Base;
using sync_shared.Domain.Repositories;
using sync_shared.Persistences.Contexts;
using sync_shared.Services.OpenAPI.v1;
using System;
using System.Threading.Tasks;

namespace sync_shared.Persistence.Contexts.Repositories.Persistence
{
    /// <summary>
    /// Setting Repository
    /// </summary>
    public class SettingRepository : BaseRepository, ISettingRepository
    {
        public SettingRepository(AppDbContext context) : base(context)
        {
        }


        /// <summary>
        /// If FindAsync throws for any reason, the lookup is repeated with the synchronous Find. An
        /// exception from that second call reaches the caller.
        /// </summary>
        public async Task<Setting> GetByIdAsync(string keyid)
        {
            try
            {
                var setting = await _context.Settings.FindAsync(keyid);
                return setting;
            }
            catch (Exception)
            {
                var setting = _context.Settings.Find(keyid);
                return setting;
            }
        }

        /// <summary>
        /// Returns null and adds nothing when copy is null or keyid is null or empty. The key
        /// always comes from keyid, not from copy. UpdatedAt stays null until the first
        /// UpdateAsync.
        /// </summary>
        public async Task<Setting> AddAsync(string keyid, Setting copy, DateTimeOffset createdAt)
        {
            if (copy == null)
            {
                return null;
            }
            var item = new Setting(copy);
            if (String.IsNullOrEmpty(keyid))
            {
                return null;
            }
            else
            {
                item.KeyId = keyid;
            }
            item.CreatedAt = createdAt;
            item.UpdatedAt = null;
            item.KeyValue = copy.KeyValue;
            await _context.Settings.AddAsync(item);
            return item;
        }

        /// <summary>
        /// Changes only KeyValue and UpdatedAt. Returns null when copy is null or keyid is not
        /// found.
        /// </summary>
        public async Task<Setting> UpdateAsync(string keyid, Setting copy, DateTimeOffset updatedAt)
        {
            if (copy == null)
            {
                return null;
            }
            var item = await _context.Settings.FindAsync(keyid);
            if (item != null)
            {
                item.UpdatedAt = updatedAt;
                item.KeyValue = copy.KeyValue;
                _context.Settings.Update(item);
            }
            return item;
        }

        /// <summary>
        /// Returns the entity marked for deletion, or null for an unknown key.
        /// </summary>
        public async Task<Setting> RemoveAsync(string keyid)
        {
            var entity = await _context.Settings.FindAsync(keyid);
            if (entity != null)
            {
                _context.Settings.Remove(entity);
            }
            return entity;
        }
    }
}
