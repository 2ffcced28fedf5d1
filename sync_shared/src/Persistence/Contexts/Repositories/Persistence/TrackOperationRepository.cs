using Microsoft.EntityFrameworkCore;
using sync_shared.Domain.Models.Attributes;
using sync_shared.Domain.Models.Base;
using sync_shared.Domain.Repositories;
using sync_shared.Persistences.Contexts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace sync_shared.Persistence.Contexts.Repositories.Persistence
{
    /// <summary>
    /// Repository over the TrackOperations log. No method here calls SaveChanges, so every add,
    /// update and remove is only staged on the shared context until the caller saves it.
    /// </summary>
    public class TrackOperationRepository : BaseRepository, ITrackOperationRepository
    {
        public TrackOperationRepository(AppDbContext context) : base(context)
        {
            // rien...
        }

        /// <summary>
        /// Liste les enregistrements de la table des opérations
        /// qui ne sont pas encore pushés vers le serveur.
        /// </summary>
        /// <param name="tablename"></param>
        /// <param name="range"></param>
        /// <returns></returns>
        public IEnumerable<TrackOperation> ListOrderByUpdate(string tablename, int? range)
        {
            // Pending means never pushed and no server status yet (StatusCode 0). Results are
            // untracked, so editing them changes nothing in the database.
            IEnumerable<TrackOperation> trkTables = _context.TrackOperations
                .AsNoTracking()
                .Where(p => p.PushedAt == null && p.StatusCode == 0 && p.TableName == tablename);

            if (trkTables != null)
            {
                // Oldest first by CreationAt, so operations replay in the order they were made.
                // With a range of 5, only the five oldest are returned.
                if (range != null)
                    return trkTables.OrderBy(p => p.CreationAt).Take(range.Value);

                return trkTables.OrderBy(p => p.CreationAt);
            }

            return null;
        }

        /// <summary>
        /// Liste les enregistrements de la table des opérations
        /// dont la soumission au serveur a provoqué une erreur.
        /// </summary>
        /// <param name="tablename"></param>
        /// <param name="range"></param>
        /// <returns></returns>
        public IEnumerable<TrackOperation> ListOrderedOfErrors(string tablename, int? range)
        {
            // An error is an unpushed entry whose StatusCode is neither 0 (not yet sent) nor 200.
            // Entries marked by Pushed with an error message keep PushedAt null and land here.
            IEnumerable<TrackOperation> trkTables = _context.TrackOperations.AsNoTracking()
                .Where(p => (p.PushedAt == null && p.StatusCode != 0 && p.StatusCode != 200 && p.TableName == tablename));

            if (trkTables != null)
            {
                // Same ordering as the pending list, so the oldest errors come first when a range
                // is given.
                if (range != null)
                    return trkTables.OrderBy(p => p.CreationAt).Take(range.Value);

                return trkTables.OrderBy(p => p.CreationAt);
            }

            return null;
        }

        public bool HasPendingOperations(string tablename)
        {
            // Uses the same filter as ListOrderByUpdate. Error entries do not count as pending.
            IEnumerable<TrackOperation> res = _context.TrackOperations
                .AsNoTracking()
                .Where(p => p.PushedAt == null && p.StatusCode == 0 && p.TableName == tablename);

            if (res != null)
            {
                int nb = res.Count();
                return (nb > 0);
            }

            return false;
        }

        /// <summary>
        /// Opération soumise au serveur, on conserve le code
        /// de status de la réponse et une éventuelle erreur.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task Pushed(string id, int status, string error = null)
        {
            // Looks the entry up by its tracker Id, not by ItemId. An unknown id does nothing.
            TrackOperation entry = await _context.TrackOperations.FindAsync(id);
            if (entry != null)
            {
                // On success PushedAt is set, which moves the entry out of both the pending and
                // error lists. It becomes purgeable only if status is 200.
                if (string.IsNullOrEmpty(error))
                {
                    entry.PushedAt = DateTimeOffset.UtcNow;
                    entry.StatusCode = status;
                    _context.TrackOperations.Update(entry);
                } else
                {
                    // With an error, PushedAt stays null. A non-zero, non-200 status lists the
                    // entry as an error. Status 0 leaves it pending, so it will be sent again.
                    entry.Error    = error;
                    entry.StatusCode = status;
                    _context.TrackOperations.Update(entry);
                }
            }
        }

        /// <summary>
        /// Suppression de l'enrgistrement dans la table du suivi des opérations.
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public async Task Remove(string id)
        {
            // Only stages the deletion. An unknown id is ignored.
            TrackOperation entry = await _context.TrackOperations.FindAsync(id);
            if (entry != null)
            {
                entry.PushedAt = DateTimeOffset.UtcNow;
                _context.TrackOperations.Remove(entry);
            }
        }

        /// <summary>
        /// Optimisation su tracker d'opération sans erreur de soumission.
        /// </summary>
        /// <returns></returns>
        public async Task OptimizeTable(string tablename)
        {
            // Only entries that were pushed and answered with 200 are deleted. A pushed entry with
            // any other status stays in the table.
            IEnumerable<TrackOperation> trkTables = _context.TrackOperations.AsNoTracking()
                .Where(p => (p.PushedAt != null && p.StatusCode == 200 && p.TableName == tablename));

            // Errors are capped at the 50 oldest per call. More errors need repeated calls to
            // clear.
            IEnumerable<TrackOperation> errorList = ListOrderedOfErrors(tablename, 50);

            if (trkTables != null)
            {
                // optimisation de la table en supprimant les opérations soumises
                // au serveur avec un status de retour valide...
                foreach (TrackOperation entry in trkTables)
                {
                    // Each Remove looks the row up again through the tracked context, since the
                    // query results are untracked.
                    await Remove(entry.Id);
                }
            }

            if (errorList != null)
            {
                // purge la table des erreurs (max 50 erreurs...)
                foreach (TrackOperation error in errorList)
                {
                    await Remove(error.Id);
                }
            }

        }

        /// <summary>
        /// Enregistre une opération "ADD" dans la table de suivi des opérations.
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="updatedAt"></param>
        /// <param name="tablename"></param>
        /// <returns></returns>
        public async Task<TrackOperation> TrackAddAsync(string itemId, DateTimeOffset updatedAt, string tablename)
        {
            // A null or empty itemId records nothing and returns null, so callers must handle a
            // null result.
            if (string.IsNullOrEmpty(itemId))
                return null;

            // A fresh Guid per call means repeated changes to one item each get their own log
            // entry.
            TrackOperation tracker = new TrackOperation()
            {
                Id = Guid.NewGuid().ToString(),
                ItemId = itemId,
                CreationAt = updatedAt,
                OpType = OperationType.OP_ADD,
                TableName = tablename,
                PushedAt = null
            };

            // Staged only; the entry is not listed as pending until the caller saves.
            await _context.TrackOperations.AddAsync(tracker);

            return tracker;
        }

        /// <summary>
        /// Enregistre une opération "UPDATE" dans la table de suivi des opérations.
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="updatedAt"></param>
        /// <param name="tablename"></param>
        /// <returns></returns>
        public async Task<TrackOperation> TrackUpdateAsync(string itemId, DateTimeOffset updatedAt, string tablename)
        {
            // Same rule as TrackAddAsync: an empty itemId logs nothing.
            if (string.IsNullOrEmpty(itemId))
                return null;

            TrackOperation tracker = new TrackOperation()
            {
                Id = Guid.NewGuid().ToString(),
                ItemId = itemId,
                CreationAt = updatedAt,
                OpType = OperationType.OP_UPDATE,
                TableName = tablename,
                PushedAt = null
            };

            await _context.TrackOperations.AddAsync(tracker);

            return tracker;
        }

        /// <summary>
        /// Enregistre une opération "DELETE" dans la table de suivi des opérations.
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="updatedAt"></param>
        /// <param name="tablename"></param>
        /// <returns></returns>
        public async Task<TrackOperation> TrackDeleteAsync(string itemId, DateTimeOffset updatedAt, string tablename)
        {
            // Same rule as TrackAddAsync: an empty itemId logs nothing.
            if (string.IsNullOrEmpty(itemId))
                return null;

            TrackOperation tracker = new TrackOperation()
            {
                Id = Guid.NewGuid().ToString(),
                ItemId = itemId,
                CreationAt = updatedAt,
                OpType = OperationType.OP_DELETE,
                TableName = tablename,
                PushedAt = null
            };

            await _context.TrackOperations.AddAsync(tracker);

            return tracker;
        }

    }
}
