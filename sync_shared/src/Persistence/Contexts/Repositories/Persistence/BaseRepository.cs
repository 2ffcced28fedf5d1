/*
 * Holds the database context used by the repositories, switches that context to no-tracking
 * queries on construction, and disposes it when the repository is disposed.
 */
using Microsoft.EntityFrameworkCore;
using System;
using sync_shared.Persistences.Contexts;


namespace sync_shared.Persistence.Contexts.Repositories.Persistence
{
    public class BaseRepository : IDisposable
    {
        protected readonly AppDbContext _context;


        public BaseRepository(AppDbContext context)
        {
            _context = context;
            // Applies to every query on this context instance, including those of other
            // repositories given the same instance.
            context.ChangeTracker.QueryTrackingBehavior = QueryTrackingBehavior.NoTracking;
        }

        #region IDisposable Membres

        private bool disposedValue;

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _context.Dispose();
                }

            }
            disposedValue = true;
        }



        public void Dispose()
        {
            Dispose(true);

        }

        #endregion IDisposable Membres


    }
}
