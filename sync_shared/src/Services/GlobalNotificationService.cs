/*
 * Keeps a local table of global notifications in step with a remote service and serves reads from
 * the local copy. Reads go straight to the local repository, and ClickByIdAsync reports a click to
 * the remote side. SyncTableAsync is the sync entry point. It throttles by the tracker's
 * SynchronizedAt and asks HasRemotePendingOperations whether the remote has operations after the
 * tracker's UpdatedAt. If it does, it runs _PullTableAsync, which fetches batches of operations
 * and items and hands them to _PullChangesAsync to apply locally. The table tracker, keyed by the
 * model type name, holds the sync position these steps share, and a static flag stops overlapping
 * syncs within the process.
 */
using http_shared.Domain.Services;
using Newtonsoft.Json;
using Polly;
using Polly.Timeout;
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
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;

namespace sync_shared.Services
{
    /// <summary>
    /// Each instance takes its context, unit of work and trackers from the same AppDbStore, so
    /// repository writes here are persisted only when _unitwork.CompleteAsync runs.
    /// </summary>
    public class GlobalNotificationService : IGlobalNotificationService
    {
        private readonly AppDbContext _dbContext;
        private readonly IUnitOfWork _unitwork;
        private readonly IGlobalNotificationRemoteRepository _globalNotificationRemoteRepository;
        private readonly IGlobalNotificationRepository _globalNotificationRepository;
        private readonly ITrackOperationRepository _trackOperation;
        private readonly ITrackTableRepository _trackTable;
        private readonly IHttpClientAccount _httpClientAccount;
        /// <summary>
        /// Tracker key for this table: the model type name, passed to every tracker call.
        /// </summary>
        private readonly string _typeOfTable;

        public IGlobalNotificationRemoteRepository GlobalNotificationRemoteRepository { get => _globalNotificationRemoteRepository; }

        public GlobalNotificationService(AppDbStore _dbStore, IHttpClientAccount httpClientAccount)
        {
            _httpClientAccount = httpClientAccount;
            _dbContext = _dbStore.GetContext();
            _unitwork = _dbStore.GetUnitOfWork();
            _trackOperation = _dbStore.GetTrackerOperation();
            _trackTable = _dbStore.GetTrackerTables();

            // The remote repository is built against a fixed service address with the account
            // client, which also supplies the connectivity checks and re-authentication used
            // below.
            _globalNotificationRemoteRepository = new GlobalNotificationRemoteRepository("https://newdata-eu-mservice.example", httpClientAccount);
            _globalNotificationRepository = new GlobalNotificationRepository(_dbContext);

            _typeOfTable = typeof(GlobalNotification).Name;
            // Makes sure a tracker row exists for this table before any sync method reads it;
            // HasRemotePendingOperations and SyncTableAsync read its fields without a null check.
            _trackTable.InitTableTracker(_typeOfTable);
        }

        // gettings

        public IEnumerable<GlobalNotification> ListOrderedByCreationDate(int index, int range, bool ascendant = false)
        {
            return _globalNotificationRepository.ListOrderedByCreationDate(index, range, ascendant);
        }
        public IEnumerable<GlobalNotification> ListOrderedByUpdatedDate(int index, int range, bool ascendant = false)
        {
            return _globalNotificationRepository.ListOrderedByUpdatedDate(index, range, ascendant);
        }
        public IEnumerable<GlobalNotification> ListOrderedByExpirationDate(int index, int range, bool ascendant = false)
        {
            return _globalNotificationRepository.ListOrderedByExpirationDate(index, range, ascendant);
        }

        public async Task<GlobalNotification> GetByIdAsync(string id)
        {
            return await _globalNotificationRepository.GetByIdAsync(id);
        }


        // interactions

        public async Task<bool> ClickByIdAsync(string id)
        {
            var result = false;
            var note = await _globalNotificationRepository.GetByIdAsync(id);
            // An id not present locally is never sent to the remote service.
            if(note == null) return false;
            try
            {
                // Being offline returns false before any network call, and every exception below
                // is also turned into false, so callers only learn success or failure.
                if (!_httpClientAccount.IsConnectedToInternet()) return false;
                await _globalNotificationRemoteRepository.ClickItemAsync(note.Locale, note.Id);
                result = true;
            }
            catch (ApiException)
            {
                result = false;
            }
            catch (TimeoutRejectedException)
            {
                result = false;
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }


        // synchronisation

        public async Task<bool> HasRemotePendingOperations(string locale, TimeSpan delay)
        {
            var bPending = false;
            var tabletrack = await _trackTable.GetTableTrackerAsync(_typeOfTable);
            // Throttle: with a delay of 10 minutes and SynchronizedAt at 12:00, a call at 12:05
            // gives 12:10 > 12:05 and returns false without contacting the server.
            if (tabletrack.SynchronizedAt.Add(delay) > DateTimeOffset.UtcNow) return false;
            IEnumerable<LastUpdate> lastlist = null;
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet()) return false;
                // Asks for at most one operation after the tracker's UpdatedAt; one is enough to
                // know something is pending.
                lastlist = await _globalNotificationRemoteRepository.LastOpsItemAsync(locale,
                    tabletrack.UpdatedAt, tabletrack.UpdatedAt.Millisecond,
                    0, 1);
                // A null reply is treated as pending, while an empty one means nothing is pending.
                bPending = (lastlist !=null ? lastlist.Count() != 0 : true);
            }
            catch (ApiException aex)
            {
                // On 401 the account client tries to re-authenticate or disconnect; the answer is
                // still false, so a later call tries again.
                if (aex.StatusCode == 401)
                    await _httpClientAccount.TryAuthentificateOrDisconnect();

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
        /// Same check without the SynchronizedAt throttle, used by SyncTableAsync, which throttles
        /// on its own; only ApiException is caught here, so timeouts and other exceptions reach the
        /// caller.
        /// </summary>
        public async Task<bool> HasRemotePendingOperations(string locale)
        {
            var bPending = false;
            var tabletrack = await _trackTable.GetTableTrackerAsync(_typeOfTable);
            IEnumerable<LastUpdate> lastlist = null;
            try
            {
                if (!_httpClientAccount.IsConnectedToInternet()) return false;
                lastlist = await _globalNotificationRemoteRepository.LastOpsItemAsync(locale,
                    tabletrack.UpdatedAt, tabletrack.UpdatedAt.Millisecond,
                    0, 1);
                bPending = (lastlist != null ? lastlist.Count() != 0 : true);
            }
            catch (ApiException aex)
            {
                if(aex.StatusCode == 401)
                    await _httpClientAccount.TryAuthentificateOrDisconnect();

                bPending = false;
            }

            return bPending;
        }







        public async Task<bool> ResetTableSynchronisation()
        {
            var bContinue = true;
            while(bContinue){
                // Deletes in batches of 25 from the first page by creation date, committing each
                // batch so the next page read sees the removals; the loop ends when a page comes
                // back empty.
                var listes = _globalNotificationRepository.ListOrderedByCreationDate(0, 25, false);
                if (listes == null || listes.Count() == 0) bContinue = false;
                else
                {
                    foreach (var item in listes)
                        await _globalNotificationRepository.RemoveAsync(item.Id);

                    await _unitwork.CompleteAsync();
                }
            }

            // reset de la trackertable aussi
            await _trackTable.ResetTableTrackerAsync(_typeOfTable);

            // Success is reported as whether a tracker row can still be read after the reset.
            return (await _trackTable.GetTableTrackerAsync(_typeOfTable)) != null;
        }







        /// <summary>
        /// Static, so it is shared by every instance in the process; while set, a second
        /// SyncTableAsync returns false instead of pulling the same operations again.
        /// </summary>
        static bool IsSynchronizing = false;
        static readonly object _monitor = new object();

        public async Task<bool> SyncTableAsync(string locale, int range, TimeSpan delay, CancellationToken token = default)
        {
            if (IsSynchronizing) return false;
            if (!_httpClientAccount.IsConnectedToInternet()) return false;
            // The delay is clamped to at least one second: a zero delay becomes 1 s, so two calls
            // within the same second cannot both pull.
            if (delay < new TimeSpan(0, 0, 1)) delay = new TimeSpan(0, 0, 1);
            var lastpulled = (await _trackTable.GetTableTrackerAsync(_typeOfTable)).SynchronizedAt;
            // Returns false while SynchronizedAt plus delay is still in the future.
            if (lastpulled.Add(delay) > DateTimeOffset.UtcNow) return false;

            lock (_monitor)
            {
                IsSynchronizing = true;
            }

            bool bHasRemotePendings;
            try
            {
                bHasRemotePendings = await HasRemotePendingOperations(locale);
                if (bHasRemotePendings)
                {
                    // pull changes
                    await _PullTableAsync(locale, range, token);
                }
            }
            finally
            {
                // The flag is cleared in finally so a failing check or pull does not leave sync
                // blocked for the rest of the process lifetime.
                lock (_monitor)
                {
                    IsSynchronizing = false;
                }
            }

            // SynchronizedAt is stamped only when no exception escaped the try, and also when
            // nothing was pending, which restarts the throttle window.
            await _trackTable.SetSynchronizedAtAsync(_typeOfTable);

            // True means remote operations were found and a pull was run, not that the pull
            // succeeded; pull errors are caught inside _PullTableAsync.
            return bHasRemotePendings;
        }





        /// <summary>
        /// Runs the pull loop on the thread pool. The loop stops when no operations come back, on
        /// any exception, or after a pass once the token is cancelled. A token already cancelled
        /// before the start keeps the loop from running at all, and the awaiting caller sees a
        /// cancelled task.
        /// </summary>
        private Task _PullTableAsync(string locale, int range, CancellationToken token = default)
        {
            return Task.Run(async () =>
            {
                var error = "";
                var pulltotal = 0;
                var bContinue = true;

                while (bContinue)
                {
                    try
                    {
                        // Existing ids are re-read on each pass, so items added in an earlier pass
                        // are updated rather than added again.
                        var ListExistingIds = _globalNotificationRepository.ListAllIds();
                        var tabletrack = await _trackTable.GetTableTrackerAsync(_typeOfTable);
                        // Without a tracker row there is no position to continue from, so the loop
                        // ends.
                        if (tabletrack == null) bContinue = false;
                        else
                        {
                            var lastupdatedate = tabletrack.UpdatedAt;

                            var lastupdates = await _globalNotificationRemoteRepository.LastOpsItemAsync(locale,
                                lastupdatedate, lastupdatedate.Millisecond,
                                0, range);

                            if (lastupdates == null || lastupdates.Count() == 0) bContinue = false;
                            else
                            {

                                // list des ids ayant changé
                                var aListIds = lastupdates.Where(p => !p.Deleted);

                                // get save ops
                                var lastop = lastupdates.Where(p => !p.Deleted).FirstOrDefault();
                                // Items are requested from the first non-deleted operation's date,
                                // with its millisecond component minus one, up to as many items as
                                // there are non-deleted operations; when every operation is a
                                // deletion, lastop is null and null date arguments are passed.
                                var listitem = await _globalNotificationRemoteRepository.ListItemsAsync(locale, lastop?.LastUpdatedDate, lastop?.LastUpdatedDate.Millisecond - 1, 0, aListIds.Count());

                                // save changes
                                var numItems = await _PullChangesAsync(lastupdates, listitem, ListExistingIds);

                                // pulltotal counts operations processed, including deletions and
                                // skipped ones.
                                pulltotal += numItems;
                            }
                        }
                    }
                    catch (ApiException aex)
                    {
                        // A 401 triggers re-authentication and leaves error empty, while other API
                        // failures keep their message for the tracker; timeouts and other
                        // exceptions end the loop without recording an error.
                        if (aex.StatusCode == 401)
                            await _httpClientAccount.TryAuthentificateOrDisconnect();
                        else
                        {
                            error = aex.Message;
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

                    if (token.IsCancellationRequested) bContinue = false;
                }

                // The pull result is recorded once after the loop, with the running total and the
                // last API error message, then committed.
                await _trackTable.SetTablePulledAsync(_typeOfTable, pulltotal, error);
                await _unitwork.CompleteAsync();

            }, token);
        }

        // sauvegarde les changements
        private async Task<int> _PullChangesAsync(IEnumerable<LastUpdate> lastUpdates, IEnumerable<GlobalNotification> listItems, IEnumerable<string> ListExistingIds)
        {
            var itemnumber = 0;
            foreach (var op in lastUpdates)
            {
                // Deletions need no fetched item and are removed by id directly.
                if (op.Deleted)
                {
                    await _globalNotificationRepository.RemoveAsync(op.Id);
                }
                else if (listItems?.FirstOrDefault(p => p.Id == op.Id) is GlobalNotification currentitem)
                {
                    // Takes the full item from the fetched list; an operation whose item the
                    // server did not return is skipped.
                    if (ListExistingIds != null && ListExistingIds.Count() > 0)
                    {
                        // An id found in the snapshot is updated in place; otherwise, or when the
                        // snapshot is null or empty, the item is added with its server creation
                        // and update dates.
                        if (ListExistingIds.FirstOrDefault(p => p == op.Id) != null)
                            await _globalNotificationRepository.UpdateAsync(op.Id, currentitem, currentitem.LastUpdatedDate);
                        else
                            await _globalNotificationRepository.AddAsync(currentitem, currentitem.CreationDate, currentitem.LastUpdatedDate);
                    }
                    else
                        await _globalNotificationRepository.AddAsync(currentitem, currentitem.CreationDate, currentitem.LastUpdatedDate);
                }

                // Each operation, whether applied or skipped, is written to the tracker with its
                // id and LastUpdatedDate and committed on its own, so an exception in a later
                // operation leaves the earlier ones saved.
                await _trackTable.SetTableTrackerAsync(_typeOfTable, op.Id, OperationType.OP_DELETE, op.LastUpdatedDate);
                await _unitwork.CompleteAsync();

                itemnumber++;
            }

            // The count equals the number of operations passed in, since it is incremented for
            // every one of them.
            return itemnumber;
        }
    }
}
