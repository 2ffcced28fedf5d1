/*
 * Stores locally scheduled notifications through a repository and commits each change at once.
 * Read methods pass their filters straight to the repository. AddAsync, UpdateAsync and
 * RemoveAsync each change one record and call CompleteAsync on the unit of work taken from the
 * same AppDbStore, so the write is persisted before the method returns.
 */
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Models.Base;
using sync_shared.Domain.Repositories;
using sync_shared.Domain.Services;
using sync_shared.Persistence.Remote;
using sync_shared.Persistences;
using sync_shared.Persistences.Contexts;
using sync_shared.Persistence.Contexts.Repositories.Persistence;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace sync_shared.Services
{
    public class LocalNotificationService : ILocalNotificationService
    {
        private readonly AppDbContext _dbContext;
        private readonly IUnitOfWork _unitwork;
        private readonly ILocalNotificationRepository _localNotificationRepository;
        static readonly object _monitor = new object();

        /// <summary>
        /// The repository is built on the store's context, and the unit of work from the same store
        /// commits what the repository changes.
        /// </summary>
        public LocalNotificationService(AppDbStore _dbStore)
        {
            _dbContext = _dbStore.GetContext();
            _unitwork = _dbStore.GetUnitOfWork();

            _localNotificationRepository = new LocalNotificationRepository(_dbContext);
        }

        // gettings

        public IEnumerable<LocalNotification> ListOrderedByAlarmDate(int index, int range, bool alarmNotified, DateTimeOffset startdate, bool ascendant = false)
        {
            return _localNotificationRepository.ListOrderedByAlarmDate(index, range, alarmNotified, startdate, ascendant);
        }
        public IEnumerable<LocalNotification> ListOrderedByAlarmDateInPeriod(bool alarmNotified, DateTimeOffset startdate, DateTimeOffset enddate, bool ascendant = false)
        {
            return _localNotificationRepository.ListOrderedByAlarmDateInPeriod(alarmNotified, startdate, enddate, ascendant);
        }
        public IEnumerable<LocalNotification> ListOrderedAlarmSet(bool alarmnotified)
        {
            return _localNotificationRepository.ListOrderedAlarmSet(alarmnotified);
        }
        public LocalNotification FindByAlarmSet()
        {
            return _localNotificationRepository.FindByAlarmSet();
        }
        public LocalNotification FindByAlertId(string alertid)
        {
            return _localNotificationRepository.FindByAlertId(alertid);
        }

        public async Task<LocalNotification> GetByIdAsync(string id)
        {
            return await _localNotificationRepository.GetByIdAsync(id);
        }


        // settings
        public async Task<LocalNotification> AddAsync(String id, string title, string message, string alertId, DateTimeOffset alarmdate, LocalNotificationType type, bool sound, int mincode)
        {
            // A null or empty id returns null and nothing is stored.
            if(string.IsNullOrEmpty(id)) return null;

            // MessageId is the value GetMaxMessageId returns for the given mincode, read before
            // the new record exists.
            var msgid = _localNotificationRepository.GetMaxMessageId(mincode);
            // New notes start with both alarm flags false; callers set them later through
            // UpdateAsync.
            var localnote = new LocalNotification() {
                Id = id,
                Title = title,
                Message = message,
                AlertId = alertId,
                AlarmDate = alarmdate,
                Type = type,
                AlertSound = sound,
                IsAlarmNotified = false,
                IsAlarmSet = false,
                MessageId = msgid
            };

            // The current UTC time is passed as the creation time, and the change is committed
            // right away.
            var item = await _localNotificationRepository.AddAsync(id, localnote, DateTimeOffset.UtcNow);
            await _unitwork.CompleteAsync();

            return item;
        }

        public async Task<LocalNotification> UpdateAsync(string id, string title, string message, DateTimeOffset alarmdate, bool alarmset, bool alarmnotified, bool changecode = false)
        {
            var msgIdMax = 0;
            // With changecode, MessageId is taken from GetMaxMessageId(0) before the item is
            // loaded; without it, MessageId stays unchanged.
            if (changecode)
            {
                msgIdMax = _localNotificationRepository.GetMaxMessageId(0);
            }

            var item = await _localNotificationRepository.GetByIdAsync(id);
            // A missing id returns null without writing or committing.
            if(item != null)
            {
                // Every given field is overwritten, both alarm flags included, so callers must
                // pass current values for the fields they don't mean to change.
                item.Title = title;
                item.Message = message;
                item.AlarmDate = alarmdate;
                item.IsAlarmNotified = alarmnotified; 
                item.IsAlarmSet = alarmset;
                if (changecode)
                {
                    item.MessageId = msgIdMax;
                }

                // The update is stamped with the current UTC time and committed immediately.
                await _localNotificationRepository.UpdateAsync(id, item, DateTimeOffset.UtcNow);
                await _unitwork.CompleteAsync();
            }

            return item;
        }

        public async Task<LocalNotification> RemoveAsync(string id)
        {
            // The commit runs whatever the repository returned, and that result is passed back
            // unchanged to the caller.
            var item = await _localNotificationRepository.RemoveAsync(id);
            await _unitwork.CompleteAsync();

            return item;
        }
    }
}
