/*
 * Stores key/value settings that also carry a cloud operation type and a cloud error state. Reads
 * and writes go through a repository over the store's context. Add and remove are committed
 * through the store's unit of work. A new setting starts with no cloud error. Later updates change
 * either just the value or just the operation and error pair. Both update methods work only on an
 * existing key and return null without committing when the key is absent, and they stamp changes
 * with UTC now.
 */
using System;
using System.Threading.Tasks;
using sync_shared.Domain.Models;
using sync_shared.Domain.Services;
using sync_shared.Domain.Repositories;
using sync_shared.Persistence.Contexts.Repositories.Persistence;
using sync_shared.Persistences.Contexts;
using sync_shared.Persistences;
using sync_shared.Domain.Models.Base;
using sync_shared.Domain.Models.Attributes;

namespace sync_shared.Services {
    public class SettingService : ISettingService 
    {
        private static readonly object _monitor = new object ();

        private readonly AppDbContext _dbContext;
        private readonly IUnitOfWork _unitwork;
        private readonly ISettingRepository _settingRepository;

        /// <summary>
        /// The repository is built over the context taken from the same store that supplies the
        /// unit of work.
        /// </summary>
        public SettingService(AppDbStore _dbStore) {
            _dbContext = _dbStore.GetContext ();
            _unitwork = _dbStore.GetUnitOfWork ();
            _settingRepository = new SettingRepository (_dbContext);
        }

        /// <summary>
        /// The setting returned is the one the repository looks up by keyid.
        /// </summary>
        public async Task<Setting> GetByIdAsync (string keyid) {
			Setting setting = _dbContext.Settings.Find(keyid);
            return await _settingRepository.GetByIdAsync (keyid);
        }

        public async Task<Setting> AddAsync (string keyid, string keyvalue, CloudOperationType cloudoperation) 
        {
	        // CloudErrType always starts at CLOUD_NO_ERROR whatever cloudoperation is passed.
	        var setting = new Setting () {
		        KeyId = keyid,
		        KeyValue = keyvalue,
		        CloudOpType = cloudoperation,
		        CloudErrType = CloudErrorType.CLOUD_NO_ERROR
	        };
	        // keyid goes to the repository both as the key argument and inside the setting, and
	        // the commit follows at once so the row is saved before it is returned.
	        var item = await _settingRepository.AddAsync (keyid, setting, DateTimeOffset.UtcNow);
	        await _unitwork.CompleteAsync ();
	        return item;
        }

        /*
         * Sets the Keyid KeyValue = keyvalue, Only when already entered.
         */
        public async Task<Setting> UpdateAsync (string keyid, string keyvalue) 
        {
	        var setting = await _settingRepository.GetByIdAsync (keyid);
	        if (setting != null)
	        {
		        // Only KeyValue changes here, and the stored cloud operation and error fields keep
		        // their values.
		        setting.KeyValue = keyvalue;
		        await _settingRepository.UpdateAsync (keyid, setting, DateTimeOffset.UtcNow);
		        await _unitwork.CompleteAsync ();
	        }
	        return setting;
        }

        /*
         * Sets the record Keyid and CloudOpType = cloudOp, Only when already entered.
         */
        public async Task<Setting> UpdateOperationAsync (string keyid, CloudOperationType cloudOp, CloudErrorType error) 
        {
	        var setting = await _settingRepository.GetByIdAsync (keyid);
	        if (setting != null)
	        {
		        // The operation and error are replaced together, and KeyValue is left as stored.
		        setting.CloudOpType = cloudOp;
		        setting.CloudErrType = error;
		        await _settingRepository.UpdateAsync (keyid, setting, DateTimeOffset.UtcNow);
		        await _unitwork.CompleteAsync ();
	        }
	        return setting;
        }

        /// <summary>
        /// The commit runs whatever the repository returns, so a removal is saved before the
        /// removed item is handed back.
        /// </summary>
        public async Task<Setting> RemoveAsync (string keyid) {
            var item = await _settingRepository.RemoveAsync (keyid);
            await _unitwork.CompleteAsync ();
            return item;
        }
    }
}
