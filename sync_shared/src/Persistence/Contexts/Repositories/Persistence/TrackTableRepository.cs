/*
 * Keeps one tracking row per synchronised table, keyed by the table name, holding the last local
 * operation, the pull and push counts, the last error and the last synchronisation time. Every
 * method finds the row through the shared AppDbContext with Find, so a row already loaded in that
 * context is reused instead of queried again. InitTableTracker must run before the pull, push and
 * synchronised-at setters, because those do nothing when no row exists. Only InitTableTracker and
 * ResetTableTrackerAsync save by themselves; the other setters only stage changes, which reach the
 * database at the next SaveChanges on the same context.
 */
using Microsoft.EntityFrameworkCore;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Models.Base;
using sync_shared.Domain.Repositories;
using sync_shared.Persistences.Contexts;
using System;
using System.Threading.Tasks;

namespace sync_shared.Persistence.Contexts.Repositories.Persistence
{
    public class TrackTableRepository : BaseRepository, ITrackTableRepository
    {
        public TrackTableRepository(AppDbContext context) : base(context)
        {
            // rien...
        }

        /// <summary>
        /// Creates the row only when it is missing, so calling it again never overwrites existing
        /// values; it starts with an empty ItemId, OP_UNKNOW and both dates at 1 January 2000, the
        /// same values ResetTableTrackerAsync restores.
        /// </summary>
        public void InitTableTracker(string tablename)
        {
            TrackTable trkTable = _context.TrackTables.Find(tablename);
            if (trkTable == null)
            {
                trkTable = new TrackTable()
                {
                    TableName = tablename,
                    ItemId = "",
                    OpType = OperationType.OP_UNKNOW,
                    UpdatedAt = new DateTime(2000, 1, 1),
                    SynchronizedAt = new DateTime(2000, 1, 1)
                };
                _context.TrackTables.Add(trkTable);
                // Saved at once, so the row is in the database for the later setters even if the
                // caller never saves.
                _context.SaveChanges();
            }
        }

        /// <summary>
        /// Réinitialise les valeurs du suivi associé à une table.
        /// </summary>
        /// <param name="tablename"></param>
        /// <returns></returns>
        public async Task ResetTableTrackerAsync(string tablename)
        {
            // Does nothing for a table without a row; NbOfPulled, NbOfPushed and Error keep their
            // current values.
            TrackTable trkTable = await _context.TrackTables.FindAsync(tablename);
            if(trkTable != null)
            {
                trkTable.ItemId = "";
                trkTable.OpType = OperationType.OP_UNKNOW;
                trkTable.UpdatedAt = new DateTime(2000, 1, 1);
                trkTable.SynchronizedAt = new DateTime(2000, 1, 1);
                _context.TrackTables.Update(trkTable);
                await _context.SaveChangesAsync();

            }
        }

        /// <summary>
        /// Retourne les informations du suivi associées à une table.
        /// </summary>
        /// <param name="tablename"></param>
        /// <returns></returns>
        public async Task<TrackTable> GetTableTrackerAsync(string tablename)
        {
            // Returns null when InitTableTracker or SetTableTrackerAsync never created a row for
            // this table.
            return (await _context.TrackTables.FindAsync(tablename));
        }

        /// <summary>
        /// Enregistre l'information de l'opération courante...
        /// </summary>
        /// <param name="tablename"></param>
        /// <param name="ItemId"></param>
        /// <param name="OpType"></param>
        /// <param name="UpdatedAt"></param>
        /// <returns></returns>
        public async Task SetTableTrackerAsync(string tablename, string ItemId, OperationType OpType, DateTimeOffset UpdatedAt)
        {
            // Inserts the row when none exists, otherwise overwrites only ItemId, OpType and
            // UpdatedAt; SynchronizedAt and the counters are left alone. Nothing is saved here.
            TrackTable trkTable = await _context.TrackTables.FindAsync(tablename);
            if (trkTable == null)
            {
                trkTable = new TrackTable()
                {
                    TableName = tablename,
                    ItemId = ItemId,
                    OpType = OpType,
                    UpdatedAt = UpdatedAt
                };
                _context.TrackTables.Add(trkTable);
            }
            else
            {
                trkTable.TableName = tablename;
                trkTable.ItemId = ItemId;
                trkTable.OpType = OpType;
                trkTable.UpdatedAt = UpdatedAt;
                _context.TrackTables.Update(trkTable);
            }
        }

        /// <summary>
        /// Enregistre les informaiton de synchronisation lors de la récupération...
        /// </summary>
        /// <param name="tablename"></param>
        /// <param name="pulled"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public async Task SetTablePulledAsync(string tablename, int pulled, string error)
        {
            // The pulled count replaces the previous value instead of adding to it, and Error is
            // overwritten as well, so passing null clears an older error; for example pulled 12
            // after a previous 30 leaves NbOfPulled at 12.
            TrackTable trkTable = await _context.TrackTables.FindAsync(tablename);
            if (trkTable != null)
            {
                trkTable.TableName    = tablename;
                trkTable.NbOfPulled   = pulled;
                trkTable.Error        = error;
                trkTable.SynchronizedAt = DateTimeOffset.UtcNow;
                _context.TrackTables.Update(trkTable);
            }
        }

        /// <summary>
        /// Enregistre les informations de synchronisation lors du Push local...
        /// </summary>
        /// <param name="tablename"></param>
        /// <param name="pushed"></param>
        /// <returns></returns>
        public async Task SetTablePushedAsync(string tablename, int pushed)
        {
            // Same steps as SetTablePulledAsync for a push, except that Error is not touched.
            TrackTable trkTable = await _context.TrackTables.FindAsync(tablename);
            if (trkTable != null)
            {
                trkTable.TableName = tablename;
                trkTable.NbOfPushed = pushed;
                trkTable.SynchronizedAt = DateTimeOffset.UtcNow;
                _context.TrackTables.Update(trkTable);
            }
        }

        /// <summary>
        /// Enregistre ka date de la synchronisation correspondant...
        /// </summary>
        /// <param name="tablename"></param>
        /// <returns></returns>
        public async Task SetSynchronizedAtAsync(string tablename)
        {
            // Only the time changes; without an existing row the call has no effect.
            TrackTable trkTable = await _context.TrackTables.FindAsync(tablename);
            if (trkTable != null)
            {
                trkTable.TableName = tablename;
                trkTable.SynchronizedAt = DateTimeOffset.UtcNow;
                _context.TrackTables.Update(trkTable);
            }
        }

    }
}
