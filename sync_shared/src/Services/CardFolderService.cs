/*
 * Keeps the local CardFolder table in step with a remote data service and wraps the local
 * repository for reads and user edits. User-driven add, update and delete calls write locally,
 * record an operation in the operation tracker, and then call CompleteAsync on the unit of work.
 * AddNotTrackAsync writes without recording an operation. SyncTableAsync is the sync entry point:
 * it checks a static flag, connectivity and a minimum delay since the last sync, then pulls remote
 * changes in batches and pushes tracked local operations in batches. The table tracker's UpdatedAt
 * value is the watermark both directions read, and each remote result moves it forward.
 */
using http_shared.Domain.Services;
using Polly.Timeout;
using sync_shared;
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Models.Base;
using sync_shared.Domain.Remote;
using sync_shared.Domain.Repositories;
using sync_shared.Domain.Services;
using sync_shared.Persistence.Remote;
using sync_shared.Persistences;
using sync_shared.Persistences.Contexts;
using sync_shared.Persistence.Contexts.Repositories.Persistence;
using sync_shared.Services.OpenAPI.v1;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace sync_shared.Services {
    public class CardFolderService : ICardFolderService {
        /// <summary>
        /// Static, so one flag is shared by every instance: while any instance is synchronizing,
        /// SyncTableAsync on any other instance returns false at its first check.
        /// </summary>
        private static bool IsSynchronizing = false;
        private static readonly object _monitor = new object();

        // Store the database context
        private readonly AppDbContext _dbContext;
        /// <summary>
        /// Every write path in this class ends with _unitwork.CompleteAsync(), called after that
        /// step's repository and tracker calls.
        /// </summary>
        private readonly IUnitOfWork _unitwork;

        // Store remote repository
        private readonly ICardFolderRemoteRepository _cardFolderRemoteRepository;
        /// <summary>
        /// Exposes the remote repository built in the constructor, so callers can reach the same
        /// remote endpoint and account.
        /// </summary>
        public ICardFolderRemoteRepository CardFolderRemoteRepository { get { return _cardFolderRemoteRepository; } }

        // Store local repository
        private readonly ICardFolderRepository _cardFolderRepository;

        // Store trackers stuff
        private readonly ITrackOperationRepository _trackOperation;
        /// <summary>
        /// Per-table record read through GetTableTrackerAsync: UpdatedAt is the watermark for pull
        /// and push, and SynchronizedAt feeds the delay check in SyncTableAsync.
        /// </summary>
        private readonly ITrackTableRepository _trackTable;

        /// <summary>
        /// Used for the connectivity checks and for TryAuthentificateOrDisconnect whenever the
        /// remote answers 401.
        /// </summary>
        private readonly IHttpClientAccount _httpClientAccount;

        // Assign the table name that we have to sync
        private readonly string _typeOfTable;

        /// <summary>
        /// Every persistence object comes from the one AppDbStore, and the local repository is
        /// built on that store's context. InitTableTracker is called here, before any method reads
        /// the tracker for this table name.
        /// </summary>
        public CardFolderService(AppDbStore _dbStore, IHttpClientAccount httpClientAccount) {
            this._httpClientAccount = httpClientAccount;

            _dbContext = _dbStore.GetContext();
            _unitwork = _dbStore.GetUnitOfWork();
            _trackOperation = _dbStore.GetTrackerOperation();
            _trackTable = _dbStore.GetTrackerTables();

            _cardFolderRemoteRepository = new CardFolderRemoteRepository("https://data-service.example", httpClientAccount);
            _cardFolderRepository = new CardFolderRepository(_dbContext);

            // "CardFolder" is the key passed to every tracker call, so operations and watermarks
            // stay separate from other tables.
            _typeOfTable = nameof(CardFolder);
            _trackTable.InitTableTracker(_typeOfTable);
        }

        /// <summary>
        /// This and the listing and lookup methods below pass straight through to the local
        /// repository, with no tracking and no remote call; index and range select a page.
        /// </summary>
        public IEnumerable<CardFolder> ListOrderedByCreationDate(int index, int range, bool ascendant = false) {
            return _cardFolderRepository.ListOrderedByCreationDate(index, range, ascendant);
        }
        public IEnumerable<CardFolder> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false) {
            return _cardFolderRepository.ListOrderedByUpdatedDate(index, range, ascendant);
        }
        public IEnumerable<CardFolder> ListNotOrderedParentCardFolders() {
            return _cardFolderRepository.ListNotOrderedParentCardFolders();
        }
        public IEnumerable<CardFolder> ListNotOrderedParentColorCardFolders() {
            return _cardFolderRepository.ListNotOrderedParentColorCardFolders();
        }
        public IEnumerable<CardFolder> ListNotOrdereredSubCardFolders(string parentId) {
            return _cardFolderRepository.ListNotOrdereredSubCardFolders(parentId);
        }
        public IEnumerable<CardFolder> ListNotOrderedByNoteEvent(string noteeventid, bool trash = false) {
            return _cardFolderRepository.ListNotOrderedByNoteEvent(noteeventid, trash);
        }
        public IEnumerable<CardFolder> ListNotOrderedAfterAnUpdatedDate(DateTimeOffset startDate, bool trash = false) {
            return _cardFolderRepository.ListNotOrderedAfterAnUpdatedDate(startDate, trash);
        }
        public IEnumerable<string> ListAllTitles() {
            return _cardFolderRepository.ListAllTitles();
        }

        public async Task<CardFolder> GetByIdAsync(string id) {
            return await _cardFolderRepository.GetByIdAsync(id);
        }
        public async Task<CardFolder> GetAnyNoteEventAsync(string noteeventid) {
            return await _cardFolderRepository.GetAnyNoteEventAsync(noteeventid);
        }
        public async Task<CardFolder> FindByColorAsync(int color) {
            return await _cardFolderRepository.FindByColorAsync(color);
        }

        /// <summary>
        /// Add a CardFolder to the local database and track the operation
        /// used when the user has specific action to add CardFolder
        /// </summary>
        public async Task<CardFolder> AddAsync(CardFolder copy) {
            // Both dates are stamped with the current UTC time. If the repository returns null, no
            // operation is recorded, but CompleteAsync still runs and null is returned.
            CardFolder item = await _cardFolderRepository.AddAsync(copy, DateTimeOffset.UtcNow, DateTimeOffset.UtcNow);
            if (item != null) {
                await _trackOperation.TrackAddAsync(item.Id, item.LastUpdatedDate, _typeOfTable);
            }
            await _unitwork.CompleteAsync();
            return item;
        }

        /// <summary>
        /// Update a CardFolder to the local database and track the operation
        /// used when the user has specific action to update CardFolder
        /// </summary>
        public async Task<CardFolder> UpdateAsync(string id, CardFolder copy) {
            // The stored item's new LastUpdatedDate is what gets tracked. A null result, such as
            // an unknown id, records nothing.
            CardFolder item = await _cardFolderRepository.UpdateAsync(id, copy, DateTimeOffset.UtcNow);
            if (item != null) {
                await _trackOperation.TrackUpdateAsync(item.Id, item.LastUpdatedDate, _typeOfTable);
            }
            await _unitwork.CompleteAsync();
            return item;
        }

        /// <summary>
        /// Delete a CardFolder to the local database and track the operation
        /// used when the user has specific action to delete CardFolder
        /// </summary>
        public async Task<CardFolder> DeleteAsync(string id) {
            // The item returned by RemoveAsync supplies the id and date for the delete operation;
            // when it is null, only CompleteAsync runs.
            CardFolder item = await _cardFolderRepository.RemoveAsync(id);
            if (item != null) {
                await _trackOperation.TrackDeleteAsync(item.Id, item.LastUpdatedDate, _typeOfTable);
            }
            await _unitwork.CompleteAsync();
            return item;
        }

        /// <summary>
        /// Add a CardFolder to the local database without call tracking, used to initialize the table after a pull method
        /// </summary>
        public async Task<CardFolder> AddNotTrackAsync(CardFolder copy) {
            // Stamps the current time, unlike the pull path, which adds items with their remote
            // creation and update dates.
            CardFolder item = await _cardFolderRepository.AddAsync(copy, DateTimeOffset.UtcNow, DateTimeOffset.UtcNow);
            await _unitwork.CompleteAsync();
            return item;
        }

        /// <summary>
        /// Check If we have a pending operations to do before proposing a synchronization with the remote
        /// used if we have to verify if we have pending operations
        /// </summary>
        public bool HasPendingOperations() {
            // ResetTableSynchronisation refuses to run while this is true, and SyncTableAsync
            // pushes only when it is true.
            return _trackOperation.HasPendingOperations(_typeOfTable);
        }
        /// <summary>
        /// Asks the remote for at most one change after the watermark (offset 0, count 1), which is
        /// enough to decide whether a pull is needed. It returns false when offline or on any
        /// exception, so a failed check just skips the pull.
        /// </summary>
        public async Task<bool> HasRemotePendingOperations() {
            bool bPending = false;
            // The tracker is read before the try block, so an exception raised here reaches the
            // caller instead of producing false.
            TrackTable table = await _trackTable.GetTableTrackerAsync(_typeOfTable);
            IEnumerable<LastUpdate> result = null;

            try {
                // Verify if we are connected to Internet or Wi-Fi else we return false because we are offline
                if (!_httpClientAccount.IsConnectedToInternet()) {
                    return false;
                }

                // We get the last update from the remote repository
                result = await _cardFolderRemoteRepository.LastOpsItemAsync(table.UpdatedAt, table.UpdatedAt.Millisecond, 0, 1);
                // If we have an answer verify if the result contains something
                bPending = result != null ? result.Count() != 0 : true;
            } catch(ApiException ex) {
                // A 401 triggers re-authentication or disconnect, and the result is still false
                // for this call.
                if(ex.StatusCode == 401) {
                    await _httpClientAccount.TryAuthentificateOrDisconnect();
                }
                bPending = false;
            } catch (TimeoutRejectedException) {
                bPending = false;
            } catch (Exception) {
                bPending = false;
            }
            return bPending;
        }

        /// <summary>
        /// Clears the local table and resets the tracker so the next pull rebuilds the table from
        /// the remote. It refuses while local operations are queued, so unpushed edits are not
        /// thrown away. Removals here record no operations, so none of them is pushed. It returns
        /// whether the tracker record exists after the reset.
        /// </summary>
        public async Task<bool> ResetTableSynchronisation() {
            // We have to verify if we have a synchronization in progress return false if so
            if(HasPendingOperations()) {
                return false;
            }

            // Delete the current items from the local database
            bool bContinue = true;
            while(bContinue) {
                // Always reads page 0 with 25 rows, because the rows removed and committed in the
                // previous pass no longer appear; the loop ends when a page comes back null or
                // empty.
                IEnumerable<CardFolder> items = _cardFolderRepository.ListOrderedByCreationDate(0, 25);
                if(items == null || items.Count() == 0) {
                    bContinue = false;
                } else {
                    foreach(CardFolder item in items) {
                        await _cardFolderRepository.RemoveAsync(item.Id);
                    }
                    await _unitwork.CompleteAsync();
                }
            }

            // Reset the table tracker and optimize the operation table
            await _trackTable.ResetTableTrackerAsync(_typeOfTable);
            // Called after the tracker reset; OptimizeTable is also run for this table at the end
            // of every pull.
            await _trackOperation.OptimizeTable(_typeOfTable);
            return (await _trackTable.GetTableTrackerAsync(_typeOfTable)) != null;
        }

        /// <summary>
        /// Returns false without doing anything when another sync is running, when offline, or when
        /// the last sync was too recent. Otherwise it pulls and then pushes, so the push compares
        /// against a watermark that already includes pulled changes. It returns true when either
        /// side reported work.
        /// </summary>
        public async Task<bool> SyncTableAsync(int range, TimeSpan delay, CancellationToken token = default) {
            if (IsSynchronizing) {
                return false;
            }

            // Verify if we are connected to Internet or Wi-Fi else we return false because we are offline
            if (!_httpClientAccount.IsConnectedToInternet()) {
                return false;
            }

            // Get the delay in second between each sync call
            // Verify if we have a new data modification
            if(delay <= new TimeSpan(0, 0, 1)) {
                // Delays of one second or less become exactly one second; for example, 500 ms
                // becomes 1 s.
                delay = new TimeSpan(0, 0, 1);
            }
            TrackTable table = await _trackTable.GetTableTrackerAsync(_typeOfTable);
            // Example: SynchronizedAt 12:00:00 with a 5 s delay returns false until 12:00:05 UTC.
            if (table.SynchronizedAt.Add(delay) > DateTimeOffset.UtcNow) {
                return false;
            }

            // Lock the variable IsSynchronizing
            lock (_monitor) {
                // Set only after the checks above pass, so an early return never leaves the flag
                // raised.
                IsSynchronizing = true;
            }

            // Both are assigned inside the try; if the pull or push throws, the finally clears the
            // flag and the exception skips the return, so neither is read unassigned.
            bool bHasRemotePendings;
            bool bHasPendings;
            try {
                // Pull changes from the server
                bHasRemotePendings = await HasRemotePendingOperations();
                if(bHasRemotePendings && !token.IsCancellationRequested) {
                    // Skipped when the token is already cancelled, so no pull task is started.
                    await _PullTableAsync(range, token);
                }

                // Push changes to the server
                bHasPendings = HasPendingOperations();
                if(bHasPendings && !token.IsCancellationRequested) {
                    // Pushed only when local operations are queued, read again after the pull has
                    // finished.
                    await _PushTableAsync(range, token);
                }
            } finally {
                // Unlock the variable IsSynchronizing, even when the pull or the push throws
                lock (_monitor) {
                    IsSynchronizing = false;
                }
            }
            // Update the SynchronizedAt time to indicate that we have synchronize the table
            await _trackTable.SetSynchronizedAtAsync(_typeOfTable);

            // True when either direction found work, even if no item was actually moved;
            // SetSynchronizedAtAsync has already run, which starts the next delay window.
            return bHasRemotePendings || bHasPendings;
        }

        /// <summary>
        /// Runs on the thread pool and loops in batches of up to range changes. Each pass reads the
        /// local ids and the watermark, then asks the remote for changes after it, fetches the
        /// non-deleted items and applies them through _PullChangesAsync, which moves the watermark
        /// forward. The loop stops on an empty answer, a missing tracker, any exception, or
        /// cancellation checked after each batch. The outcome is then recorded even when a batch
        /// failed.
        /// </summary>
        private Task _PullTableAsync(int range, CancellationToken token = default) {
            return Task.Run(async () => {
                string lastError = "";
                int iTotalOps = 0;
                bool bContinue = true;
                while (bContinue) {
                    try {
                        // We get the local ids to cross with the remote ids
                        IEnumerable<string> ListExistingIds = _cardFolderRepository.ListAllIds();

                        // We get the date of the last update
                        TrackTable table = await _trackTable.GetTableTrackerAsync(_typeOfTable);
                        if (table != null) {
                            // We get the last update ids from the remote repository
                            DateTimeOffset lastUpdatedDate = table.UpdatedAt;
                            IEnumerable<LastUpdate> lastUpdates = await _cardFolderRemoteRepository.LastOpsItemAsync(lastUpdatedDate, lastUpdatedDate.Millisecond, 0, range);

                            if (lastUpdates != null && lastUpdates.Count() > 0) {
                                // Check for Pull and update the tracking db
                                IEnumerable<LastUpdate> list = lastUpdates.Where(p => !p.Deleted);
                                LastUpdate last = lastUpdates.Where(p => !p.Deleted).FirstOrDefault();
                                // The fetch starts at the first non-deleted entry's date with its
                                // millisecond minus one and asks for as many items as there are
                                // non-deleted entries. For example, ms 250 sends 249 with count 3
                                // for three entries. When every entry is a deletion, last is null,
                                // so both date arguments are null and the count is 0.
                                IEnumerable<CardFolder> newItems = await _cardFolderRemoteRepository.ListItemsAsync(last?.LastUpdatedDate, last?.LastUpdatedDate.Millisecond - 1, 0, list.Count());
                                // The returned count includes deletions and skipped entries, one
                                // for each entry in lastUpdates.
                                int iTotalNumber = await _PullChangesAsync(lastUpdates, newItems, ListExistingIds);
                                iTotalOps += iTotalNumber;
                            } else {
                                bContinue = false;
                            }
                        } else {
                            bContinue = false;
                        }
                    } catch(ApiException ex) {
                        if (ex.StatusCode == 401) {
                            await _httpClientAccount.TryAuthentificateOrDisconnect();
                        } else {
                            // A 401 records no message, so only other API errors end up as
                            // lastError; lastError stays empty when the loop ends normally.
                            lastError = ex.Message;
                        }
                        bContinue = false;
                    } catch (Polly.Timeout.TimeoutRejectedException) {
                        bContinue = false;
                    } catch (Exception) {
                        bContinue = false;
                    }
                    if (token.IsCancellationRequested) {
                        bContinue = false;
                    }
                }

                // Records the total and the last error, then optimizes the operation table and
                // commits, whether the loop ended normally or on an error.
                await _trackTable.SetTablePulledAsync(_typeOfTable, iTotalOps, lastError);
                await _trackOperation.OptimizeTable(_typeOfTable);
                await _unitwork.CompleteAsync();
            }, token);
        }
        /// <summary>
        /// Reads the watermark once, then repeatedly lists up to range tracked operations for this
        /// table and pushes each one by type, counting remote successes. The loop ends on an empty
        /// list, on cancellation, or on a batch that produced no success. A cancellation only stops
        /// the next batch; the current batch runs to its end.
        /// </summary>
        private Task _PushTableAsync(int range, CancellationToken token = default) {
            return Task.Run(async () => {
                int iTotalNumber = 0;
                bool bContinue = true;
                DateTimeOffset lastUpdatedDate = (await _trackTable.GetTableTrackerAsync(_typeOfTable)).UpdatedAt;
                while(bContinue) {
                    IEnumerable<TrackOperation> trackOps = _trackOperation.ListOrderByUpdate(_typeOfTable, range);
                    // The push loop ends on an empty operation list, on cancellation, which is
                    // checked after each operation, or on a batch the remote took none of.
                    if (trackOps == null || (trackOps != null && trackOps.Count() == 0)) {
                        bContinue = false;
                    } else {
                        int iBatchStart = iTotalNumber;
                        foreach (TrackOperation opPending in trackOps) {
                            if (opPending.OpType == OperationType.OP_ADD) {
                                // A missing local item is passed as null, which makes
                                // _PushAddAsync remove the operation instead of calling the
                                // remote.
                                CardFolder item = await _cardFolderRepository.GetByIdAsync(opPending.ItemId);
                                if (await _PushAddAsync(opPending, item)) {
                                    iTotalNumber++;
                                }
                            }

                            if (opPending.OpType == OperationType.OP_UPDATE) {
                                CardFolder item = await _cardFolderRepository.GetByIdAsync(opPending.ItemId);
                                // Only items edited after the starting watermark are sent.
                                // Otherwise the null argument makes _PushUpdateAsync remove the
                                // operation without a remote call. For example, with watermark
                                // 10:00, an item last edited at 09:59, or one no longer stored
                                // locally, has its update operation dropped.
                                if (item != null && item.LastUpdatedDate > lastUpdatedDate) {
                                    if (await _PushUpdateAsync(opPending, item)) {
                                        iTotalNumber++;
                                    }
                                } else {
                                    await _PushUpdateAsync(opPending, null);
                                }
                            }

                            if (opPending.OpType == OperationType.OP_DELETE) {
                                // Deletes need no local item, only the tracked ItemId.
                                if (await _PushDeleteAsync(opPending)) {
                                    iTotalNumber++;
                                }
                            }

                            if (token.IsCancellationRequested) {
                                bContinue = false;
                            }
                        }
                        // Example: a batch of three operations that all fail leaves iTotalNumber
                        // at iBatchStart, so the loop stops instead of listing the same failing
                        // batch again.
                        if (iTotalNumber == iBatchStart) {
                            bContinue = false;
                        }
                    }
                }
                // Records how many operations the remote accepted, then commits.
                await _trackTable.SetTablePushedAsync(_typeOfTable, iTotalNumber);
                await _unitwork.CompleteAsync();
            }, token);
        }

        /// <summary>
        /// Applies remote entries in order. Deletions remove the local item. A non-deleted entry is
        /// matched by id to a fetched item and updated when its id was already stored locally,
        /// otherwise added with the remote creation and update dates. After each entry, the table
        /// tracker gets that entry's id and LastUpdatedDate, passing OP_DELETE for every kind of
        /// entry, and a commit follows. This way, progress up to a failing entry is kept. It
        /// returns the number of entries handled.
        /// </summary>
        private async Task<int> _PullChangesAsync(IEnumerable<LastUpdate> lastUpdates, IEnumerable<CardFolder> listItems, IEnumerable<string> ListExistingIds) {
            int index = 0;
            foreach (LastUpdate op in lastUpdates) {
                if (op.Deleted) {
                    await _cardFolderRepository.RemoveAsync(op.Id);
                } else if (listItems.FirstOrDefault(p => p.Id == op.Id) is CardFolder item) {
                    // An entry whose item the fetch above did not return is skipped.
                    
                    if (ListExistingIds != null && ListExistingIds.Count() > 0) {
                        string match = ListExistingIds.FirstOrDefault(p => p == op.Id);
                        if (match != null) {
                            await _cardFolderRepository.UpdateAsync(op.Id, item, item.LastUpdatedDate);
                        } else {
                            await _cardFolderRepository.AddAsync(item, item.CreationDate, item.LastUpdatedDate);
                        }
                    } else {
                        await _cardFolderRepository.AddAsync(item, item.CreationDate, item.LastUpdatedDate);
                    }
                }

                // Committing after each entry moves the watermark one entry at a time, so the next
                // pass of the pull loop asks the remote only for entries after this one.
                await _trackTable.SetTableTrackerAsync(_typeOfTable, op.Id, OperationType.OP_DELETE, op.LastUpdatedDate);
                await _unitwork.CompleteAsync();
                index++;
            }
            return index;
        }

        /// <summary>
        /// Sends the item to the remote. On a non-null result, it stores the remote LastUpdatedDate
        /// locally, marks the operation pushed with 200 and moves the tracker forward.
        /// ApiException&lt;MessageDTO&gt; is caught before ApiException, so errors that come with a
        /// message body are recorded against the operation. Other API errors, timeouts and any
        /// other exceptions leave the operation untouched here, and only a 401 triggers
        /// re-authentication. A null item removes the operation. The result is true only for a
        /// remote success.
        /// </summary>
        private async Task<bool> _PushAddAsync(TrackOperation opPending, CardFolder item) {
            bool bDone = false;
            if (item != null) {
                try {
                    LastUpdate result = await _cardFolderRemoteRepository.AddItemAsync(item);
                    if (result != null) {
                        await _cardFolderRepository.UpdateAsync(item.Id, item, result.LastUpdatedDate);
                        await _trackOperation.Pushed(opPending.Id, 200);
                        await _trackTable.SetTableTrackerAsync(_typeOfTable, result.Id, OperationType.OP_ADD, result.LastUpdatedDate);
                        bDone = true;
                    }
                }catch(ApiException<MessageDTO> ex) {
                    // The body's status code is preferred, and a 0 there falls back to the HTTP
                    // status; for example, body 0 with HTTP 409 records 409.
                    await _trackOperation.Pushed(opPending.Id, (ex.Result.StatusCode == 0) ? ex.StatusCode : ex.Result.StatusCode, ex.Result.Message);
                }catch(ApiException ex) {
                    if (ex.StatusCode == 401) {
                        await _httpClientAccount.TryAuthentificateOrDisconnect();
                    }
                }catch (TimeoutRejectedException) {
                } catch (Exception) {
                }
            } else {
                await _trackOperation.Remove(opPending.Id);
            }
            await _unitwork.CompleteAsync();
            return bDone;
        }
        /// <summary>
        /// Same flow as _PushAddAsync but calls UpdateItemAsync; the push loop passes null on
        /// purpose to discard update operations that are stale or whose item is gone.
        /// </summary>
        private async Task<bool> _PushUpdateAsync(TrackOperation opPending, CardFolder item) {
            bool bDone = false;
            if (item != null) {
                try {
                    LastUpdate result = await _cardFolderRemoteRepository.UpdateItemAsync(item);
                    if (result != null) {
                        await _cardFolderRepository.UpdateAsync(item.Id, item, result.LastUpdatedDate);
                        await _trackOperation.Pushed(opPending.Id, 200);
                        await _trackTable.SetTableTrackerAsync(_typeOfTable, result.Id, OperationType.OP_UPDATE, result.LastUpdatedDate);
                        bDone = true;
                    }
                } catch (ApiException<MessageDTO> ex) {
                    await _trackOperation.Pushed(opPending.Id, (ex.Result.StatusCode == 0) ? ex.StatusCode : ex.Result.StatusCode, ex.Result.Message);
                } catch (ApiException ex) {
                    if (ex.StatusCode == 401) {
                        await _httpClientAccount.TryAuthentificateOrDisconnect();
                    }
                } catch (TimeoutRejectedException) {
                } catch (Exception) {
                }
            } else {
                await _trackOperation.Remove(opPending.Id);
            }
            await _unitwork.CompleteAsync();
            return bDone;
        }
        /// <summary>
        /// Sends only the tracked item id, so it needs no local row. Unlike the add and update
        /// paths, there is no branch that removes the operation, and only a non-null remote result
        /// counts as done.
        /// </summary>
        private async Task<bool> _PushDeleteAsync(TrackOperation opPending) {
            bool bDone = false;
            try {
                LastUpdate result = await _cardFolderRemoteRepository.DeleteItemAsync(opPending.ItemId);
                if (result != null) {
                    await _trackOperation.Pushed(opPending.Id, 200);
                    await _trackTable.SetTableTrackerAsync(_typeOfTable, result.Id, OperationType.OP_DELETE, result.LastUpdatedDate);
                    bDone = true;
                }
            } catch(ApiException<MessageDTO> ex) {
                await _trackOperation.Pushed(opPending.Id, (ex.Result.StatusCode == 0) ? ex.StatusCode : ex.Result.StatusCode, ex.Result.Message);
            } catch (ApiException ex) {
                if(ex.StatusCode == 401) {
                    await _httpClientAccount.TryAuthentificateOrDisconnect();
                }
            } catch (TimeoutRejectedException) {
            } catch (Exception) {
            }
            await _unitwork.CompleteAsync();
            return bDone;
        }
    }
}
