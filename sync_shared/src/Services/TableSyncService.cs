/*
 * Keeps one local table in step with the data API, on top of a repository for items of type T and
 * a remote repository for the same type. Local adds, updates and deletes are saved together with a
 * tracked operation keyed by the table's name. SyncTableAsync guards against concurrent and
 * too-frequent runs, then pulls batches of server change entries newer than the table tracker's
 * UpdatedAt, then pushes the tracked operations in batches. Each applied or pushed change moves
 * the tracker's date on, so the next pull starts after it. The store's tracker and unit of work
 * are shared by every step, and CompleteAsync is called after each group of changes.
 */
using http_shared.Domain.Services;
using Polly.Timeout;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Models.Base;
using sync_shared.Domain.Repositories;
using sync_shared.Domain.Services;
using sync_shared.Persistence.Remote;
using sync_shared.Persistences;
using sync_shared.Persistences.Contexts;
using sync_shared.Services.OpenAPI.v1;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace sync_shared.Services
{
    /// <summary>
    /// The half that the table services share, done as CardFolderService does it for its table:
    /// each local add, update and delete is tracked, and a sync pulls the server's changes made
    /// after the table's tracker date, then pushes the tracked operations.
    /// </summary>
    public abstract class TableSyncService<T, TRepository> : ISyncService
        where T : class, IItemDTO
        where TRepository : ITableRepository<T>
    {
        /// <summary>
        /// The host of the data API, as CardFolderService names it.
        /// </summary>
        protected const string DataServiceUrl = "https://data-service.example";

        /// <summary>
        /// Static, so one flag is shared by every instance of the same table's service.
        /// </summary>
        private static bool IsSynchronizing = false;
        /// <summary>
        /// Static per closed generic type, like the flag it guards; taken around each write of
        /// IsSynchronizing.
        /// </summary>
        private static readonly object _monitor = new object();

        protected readonly AppDbContext _dbContext;
        protected readonly IUnitOfWork _unitwork;
        protected readonly TRepository _repository;
        protected readonly TableRemoteRepository<T> _remoteRepository;
        protected readonly ITrackOperationRepository _trackOperation;
        protected readonly ITrackTableRepository _trackTable;
        protected readonly IHttpClientAccount _httpClientAccount;
        /// <summary>
        /// Simple name of T, without namespace; it keys the table tracker and every tracked
        /// operation of this table.
        /// </summary>
        protected readonly string _typeOfTable;

        /// <summary>
        /// The repository factory is given the store's context. InitTableTracker runs here, before
        /// any member of the instance reads the tracker, since pull, push and sync all read that
        /// tracker.
        /// </summary>
        protected TableSyncService(AppDbStore _dbStore, IHttpClientAccount httpClientAccount, Func<AppDbContext, TRepository> repository, TableRemoteRepository<T> remoteRepository)
        {
            _httpClientAccount = httpClientAccount;

            _dbContext = _dbStore.GetContext();
            _unitwork = _dbStore.GetUnitOfWork();
            _trackOperation = _dbStore.GetTrackerOperation();
            _trackTable = _dbStore.GetTrackerTables();

            _remoteRepository = remoteRepository;
            _repository = repository(_dbContext);

            _typeOfTable = typeof(T).Name;
            _trackTable.InitTableTracker(_typeOfTable);
        }

        /// <summary>
        /// Pages through the local table only: index and range are passed straight to the
        /// repository, and nothing is fetched from the server.
        /// </summary>
        public IEnumerable<T> ListOrderedByCreationDate(int index, int range, bool ascendant = false)
        {
            return _repository.ListOrderedByCreationDate(index, range, ascendant);
        }

        public async Task<T> GetByIdAsync(string id)
        {
            return await _repository.GetByIdAsync(id);
        }

        /// <summary>
        /// Adds an item to the local database and tracks the operation for the next push.
        /// </summary>
        public async Task<T> AddAsync(T copy)
        {
            // Creation and update dates come from two separate reads of UtcNow. The tracked add
            // carries the date the repository stored.
            T item = await _repository.AddAsync(copy, DateTimeOffset.UtcNow, DateTimeOffset.UtcNow);
            if (item != null)
            {
                await _trackOperation.TrackAddAsync(item.Id, item.LastUpdatedDate, _typeOfTable);
            }
            // Runs even when the repository returned null, and then no operation is tracked.
            await _unitwork.CompleteAsync();
            return item;
        }

        public async Task<T> UpdateAsync(string id, T copy)
        {
            // A null result, for example for an unknown id, tracks nothing and returns null.
            T item = await _repository.UpdateAsync(id, copy, DateTimeOffset.UtcNow);
            if (item != null)
            {
                await _trackOperation.TrackUpdateAsync(item.Id, item.LastUpdatedDate, _typeOfTable);
            }
            await _unitwork.CompleteAsync();
            return item;
        }

        public async Task<T> DeleteAsync(string id)
        {
            // The tracked delete keeps the removed item's last update date, so the push still has
            // the id after the row is gone.
            T item = await _repository.RemoveAsync(id);
            if (item != null)
            {
                await _trackOperation.TrackDeleteAsync(item.Id, item.LastUpdatedDate, _typeOfTable);
            }
            await _unitwork.CompleteAsync();
            return item;
        }

        /// <summary>
        /// Adds an item without tracking it, so it is never pushed (an item the server already has).
        /// </summary>
        public async Task<T> AddNotTrackAsync(T copy)
        {
            T item = await _repository.AddAsync(copy, DateTimeOffset.UtcNow, DateTimeOffset.UtcNow);
            await _unitwork.CompleteAsync();
            return item;
        }

        public bool HasPendingOperations()
        {
            // Local check only, with no network call; SyncTableAsync uses it to decide whether to
            // push.
            return _trackOperation.HasPendingOperations(_typeOfTable);
        }

        public async Task<bool> HasRemotePendingOperations()
        {
            bool bPending = false;
            // Read before the try block, so a failure reading the tracker reaches the caller
            // instead of giving false.
            TrackTable table = await _trackTable.GetTableTrackerAsync(_typeOfTable);
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet())
                {
                    return false;
                }
                // Asks for at most one entry (index 0, count 1) newer than the tracker's
                // UpdatedAt. The date's millisecond part is passed as its own argument.
                IEnumerable<LastUpdate> result = await _remoteRepository.LastOpsItemAsync(table.UpdatedAt, table.UpdatedAt.Millisecond, 0, 1);
                // A null answer counts as pending, so a pull is still tried. An empty list means
                // the server has nothing newer.
                bPending = result != null ? result.Count() != 0 : true;
            }
            catch (ApiException ex)
            {
                // Every failure answers false. A 401 also lets the account reauthenticate or
                // disconnect before the next call.
                if (ex.StatusCode == 401)
                {
                    await _httpClientAccount.TryAuthentificateOrDisconnect();
                }
                bPending = false;
            }
            catch (TimeoutRejectedException)
            {
                bPending = false;
            }
            catch (Exception)
            {
                bPending = false;
            }
            return bPending;
        }

        /// <summary>
        /// Empties the local table and resets its tracker, unless local operations wait to be
        /// pushed; the next sync pulls the whole table again.
        /// </summary>
        public async Task<bool> ResetTableSynchronisation()
        {
            // Emptying the table would lose local changes not yet pushed, so nothing is touched
            // while operations wait.
            if (HasPendingOperations())
            {
                return false;
            }

            bool bContinue = true;
            while (bContinue)
            {
                // Always reads the first page of 25, because the rows just removed no longer
                // appear in it. ToList fixes the page before the removals start.
                IEnumerable<T> items = _repository.ListOrderedByCreationDate(0, 25).ToList();
                if (items.Count() == 0)
                {
                    bContinue = false;
                }
                else
                {
                    foreach (T item in items)
                    {
                        await _repository.RemoveAsync(item.Id);
                    }
                    await _unitwork.CompleteAsync();
                }
            }

            await _trackTable.ResetTableTrackerAsync(_typeOfTable);
            await _trackOperation.OptimizeTable(_typeOfTable);
            // True when a tracker row for the table still exists after the reset.
            return (await _trackTable.GetTableTrackerAsync(_typeOfTable)) != null;
        }

        public async Task<bool> SyncTableAsync(int range, TimeSpan delay, CancellationToken token = default)
        {
            // Another sync of the same closed generic type is running, so this call does nothing
            // and returns false.
            if (IsSynchronizing)
            {
                return false;
            }
            if (!_httpClientAccount.IsConnectedToInternet())
            {
                return false;
            }

            // The delay is raised to at least one second: a delay of zero, or of half a second,
            // becomes one second.
            if (delay <= new TimeSpan(0, 0, 1))
            {
                delay = new TimeSpan(0, 0, 1);
            }
            TrackTable table = await _trackTable.GetTableTrackerAsync(_typeOfTable);
            // Throttle: with SynchronizedAt 20 seconds ago and a delay of 30 seconds, 20 + 30 is
            // still in the future, so the call returns false.
            if (table.SynchronizedAt.Add(delay) > DateTimeOffset.UtcNow)
            {
                return false;
            }

            lock (_monitor)
            {
                IsSynchronizing = true;
            }

            bool bHasRemotePendings;
            bool bHasPendings;
            try
            {
                // Pull first, then push the local operations.
                bHasRemotePendings = await HasRemotePendingOperations();
                // Cancellation is checked before starting the pull and again before the push, not
                // within HasRemotePendingOperations.
                if (bHasRemotePendings && !token.IsCancellationRequested)
                {
                    await _PullTableAsync(range, token);
                }

                bHasPendings = HasPendingOperations();
                if (bHasPendings && !token.IsCancellationRequested)
                {
                    await _PushTableAsync(range, token);
                }
            }
            finally
            {
                // Unlocked even when the pull or the push throws, so later syncs are not skipped.
                lock (_monitor)
                {
                    IsSynchronizing = false;
                }
            }
            // Reached only when the try block ended without throwing, because an exception passes
            // through the finally. SynchronizedAt then stays old and the throttle does not hold
            // back the next attempt.
            await _trackTable.SetSynchronizedAtAsync(_typeOfTable);
            await _unitwork.CompleteAsync();

            // True when there was something to pull or to push, not when every change went
            // through.
            return bHasRemotePendings || bHasPendings;
        }

        private Task _PullTableAsync(int range, CancellationToken token = default)
        {
            // Runs on the thread pool; the token passed to Task.Run keeps the body from starting
            // if it is already cancelled.
            return Task.Run(async () =>
            {
                string lastError = "";
                int iTotalOps = 0;
                bool bContinue = true;
                while (bContinue)
                {
                    try
                    {
                        // Read again for each batch, so items added by the previous batch are
                        // updated, not added twice.
                        IEnumerable<string> ListExistingIds = _repository.ListAllIds().ToList();
                        TrackTable table = await _trackTable.GetTableTrackerAsync(_typeOfTable);
                        if (table != null)
                        {
                            DateTimeOffset lastUpdatedDate = table.UpdatedAt;
                            // Change entries (deleted ones included) made after the tracker date;
                            // each applied batch moves that date on, until an empty answer.
                            IEnumerable<LastUpdate> lastUpdates = await _remoteRepository.LastOpsItemAsync(lastUpdatedDate, lastUpdatedDate.Millisecond, 0, range);
                            if (lastUpdates != null && lastUpdates.Count() > 0)
                            {
                                // The items are asked from one millisecond before the first
                                // non-deleted entry, as many as there are non-deleted entries.
                                IEnumerable<LastUpdate> list = lastUpdates.Where(p => !p.Deleted);
                                LastUpdate last = list.FirstOrDefault();
                                // Example: non-deleted entries at ...250 ms and ...400 ms give a
                                // start at millisecond 249 and a count of 2. When every entry is
                                // deleted, last is null, and nulls and a count of 0 are passed.
                                IEnumerable<T> newItems = await _remoteRepository.ListItemsAsync(last?.LastUpdatedDate, last?.LastUpdatedDate.Millisecond - 1, 0, list.Count());
                                iTotalOps += await _PullChangesAsync(lastUpdates, newItems, ListExistingIds);
                            }
                            else
                            {
                                bContinue = false;
                            }
                        }
                        else
                        {
                            bContinue = false;
                        }
                    }
                    catch (ApiException ex)
                    {
                        if (ex.StatusCode == 401)
                        {
                            await _httpClientAccount.TryAuthentificateOrDisconnect();
                        }
                        else
                        {
                            // Only a non-401 API error is kept as the table's last error. Timeouts
                            // and other exceptions end the loop without one.
                            lastError = ex.Message;
                        }
                        bContinue = false;
                    }
                    catch (TimeoutRejectedException)
                    {
                        bContinue = false;
                    }
                    catch (Exception)
                    {
                        bContinue = false;
                    }
                    if (token.IsCancellationRequested)
                    {
                        bContinue = false;
                    }
                }

                // Runs however the loop ended, recording the count of entries applied so far with
                // the last error.
                await _trackTable.SetTablePulledAsync(_typeOfTable, iTotalOps, lastError);
                await _trackOperation.OptimizeTable(_typeOfTable);
                await _unitwork.CompleteAsync();
            }, token);
        }

        private Task _PushTableAsync(int range, CancellationToken token = default)
        {
            return Task.Run(async () =>
            {
                int iTotalNumber = 0;
                bool bContinue = true;
                // Read once, before any operation is pushed. Updates are compared with the tracker
                // as it stood when the push began, even though each push moves the tracker.
                DateTimeOffset lastUpdatedDate = (await _trackTable.GetTableTrackerAsync(_typeOfTable)).UpdatedAt;
                while (bContinue)
                {
                    // Listed again on each pass. The loop ends on an empty or null list, or after
                    // a batch with no success.
                    IEnumerable<TrackOperation> trackOps = _trackOperation.ListOrderByUpdate(_typeOfTable, range)?.ToList();
                    if (trackOps == null || trackOps.Count() == 0)
                    {
                        bContinue = false;
                    }
                    else
                    {
                        int iBatchNumber = 0;
                        foreach (TrackOperation opPending in trackOps)
                        {
                            // The operation types are tested in turn, and each branch handles one
                            // kind of operation.
                            if (opPending.OpType == OperationType.OP_ADD)
                            {
                                T item = await _repository.GetByIdAsync(opPending.ItemId);
                                if (await _PushItemAsync(opPending, item, OperationType.OP_ADD))
                                {
                                    iBatchNumber++;
                                }
                            }

                            if (opPending.OpType == OperationType.OP_UPDATE)
                            {
                                // Read from the local table at push time, so the latest local
                                // state is sent, not the state when the operation was tracked.
                                T item = await _repository.GetByIdAsync(opPending.ItemId);
                                // Sent only when the item is newer than the tracker date, else the
                                // operation is dropped.
                                if (item != null && item.LastUpdatedDate > lastUpdatedDate)
                                {
                                    if (await _PushItemAsync(opPending, item, OperationType.OP_UPDATE))
                                    {
                                        iBatchNumber++;
                                    }
                                }
                                else
                                {
                                    await _PushItemAsync(opPending, null, OperationType.OP_UPDATE);
                                }
                            }

                            if (opPending.OpType == OperationType.OP_DELETE)
                            {
                                if (await _PushDeleteAsync(opPending))
                                {
                                    iBatchNumber++;
                                }
                            }

                            // Only ends the outer loop: the rest of the current batch is still
                            // pushed before the loop stops.
                            if (token.IsCancellationRequested)
                            {
                                bContinue = false;
                            }
                        }
                        iTotalNumber += iBatchNumber;
                        // A batch the server took none of (it is unreachable or refuses) is left
                        // for the next sync rather than sent again at once.
                        if (iBatchNumber == 0)
                        {
                            bContinue = false;
                        }
                    }
                }
                await _trackTable.SetTablePushedAsync(_typeOfTable, iTotalNumber);
                await _unitwork.CompleteAsync();
            }, token);
        }

        /// <summary>
        /// Applies the entries in the order the server gave them, moving the tracker on with each.
        /// </summary>
        private async Task<int> _PullChangesAsync(IEnumerable<LastUpdate> lastUpdates, IEnumerable<T> listItems, IEnumerable<string> ListExistingIds)
        {
            // Counts every entry, deleted ones and those whose item was missing from listItems
            // included.
            int index = 0;
            foreach (LastUpdate op in lastUpdates)
            {
                if (op.Deleted)
                {
                    await _repository.RemoveAsync(op.Id);
                }
                else if (listItems.FirstOrDefault(p => p.Id == op.Id) is T item)
                {
                    if (ListExistingIds != null && ListExistingIds.Contains(op.Id))
                    {
                        await _repository.UpdateAsync(op.Id, item, item.LastUpdatedDate);
                    }
                    else
                    {
                        await _repository.AddAsync(item, item.CreationDate, item.LastUpdatedDate);
                    }
                }

                // The tracker takes this entry's id and date, so the next LastOpsItemAsync call
                // starts after it.
                await _trackTable.SetTableTrackerAsync(_typeOfTable, op.Id, OperationType.OP_DELETE, op.LastUpdatedDate);
                // Saved per entry, so if a later entry throws, the entries already applied are
                // kept and the tracker matches them.
                await _unitwork.CompleteAsync();
                index++;
            }
            return index;
        }

        /// <summary>
        /// Sends an added or updated item; without a local item there is nothing to send, and the
        /// operation is dropped.
        /// </summary>
        private async Task<bool> _PushItemAsync(TrackOperation opPending, T item, OperationType opType)
        {
            bool bDone = false;
            if (item != null)
            {
                try
                {
                    // The operation type chooses between the add and update endpoints, and both
                    // answer with a LastUpdate.
                    LastUpdate result = opType == OperationType.OP_ADD ? await _remoteRepository.AddItemAsync(item) : await _remoteRepository.UpdateItemAsync(item);
                    bDone = await _PushedAsync(opPending, item, result, opType);
                }
                catch (Exception ex)
                {
                    // Any failure returns false for this operation. _PushFailedAsync decides
                    // whether it is recorded or left for later.
                    await _PushFailedAsync(opPending, ex);
                }
            }
            else
            {
                // Nothing is sent and the operation is removed, so it is not listed again.
                await _trackOperation.Remove(opPending.Id);
            }
            await _unitwork.CompleteAsync();
            return bDone;
        }

        private async Task<bool> _PushDeleteAsync(TrackOperation opPending)
        {
            bool bDone = false;
            try
            {
                // Needs only the item id from the operation, since the local row is already gone.
                LastUpdate result = await _remoteRepository.DeleteItemAsync(opPending.ItemId);
                bDone = await _PushedAsync(opPending, null, result, OperationType.OP_DELETE);
            }
            catch (Exception ex)
            {
                await _PushFailedAsync(opPending, ex);
            }
            await _unitwork.CompleteAsync();
            return bDone;
        }

        /// <summary>
        /// The local item takes the update date the server gave, so that it does not look newer
        /// than the tracker on the next push.
        /// </summary>
        private async Task<bool> _PushedAsync(TrackOperation opPending, T item, LastUpdate result, OperationType opType)
        {
            if (result == null)
            {
                // A null answer from the server counts as not pushed. The operation is left as it
                // is, and the batch count does not grow.
                return false;
            }
            if (item != null)
            {
                // The item is saved again with the server's date as its LastUpdatedDate.
                await _repository.UpdateAsync(item.Id, item, result.LastUpdatedDate);
            }
            // Marks the operation pushed with status 200.
            await _trackOperation.Pushed(opPending.Id, 200);
            // Moves the tracker to the date the server gave, so the next pull asks only for
            // changes made after this push.
            await _trackTable.SetTableTrackerAsync(_typeOfTable, result.Id, opType, result.LastUpdatedDate);
            return true;
        }

        /// <summary>
        /// A refusal with the server's message is recorded on the operation, which is not sent
        /// again; any other failure leaves it for a later pass.
        /// </summary>
        private async Task _PushFailedAsync(TrackOperation opPending, Exception exception)
        {
            if (exception is ApiException<MessageDTO> ex)
            {
                // Uses the status from the server's body, or the HTTP status when that is 0; for
                // example HTTP 409 with a body status of 0 records 409.
                await _trackOperation.Pushed(opPending.Id, (ex.Result.StatusCode == 0) ? ex.StatusCode : ex.Result.StatusCode, ex.Result.Message);
            }
            else if (exception is ApiException aex && aex.StatusCode == 401)
            {
                // After a 401 the operation is left unmarked, so it is listed again on a later
                // pass. Timeouts and other errors also leave it.
                await _httpClientAccount.TryAuthentificateOrDisconnect();
            }
        }
    }
}
