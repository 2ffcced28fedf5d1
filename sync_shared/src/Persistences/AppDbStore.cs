/*
 * Owns the local database file and the single AppDbContext shared by the unit of work and both
 * tracking repositories. The constructor fixes the file path inside the user's Documents folder
 * and creates an empty file when needed. InitializeAsync must then succeed before the getters
 * return anything but null, and Dispose releases the context.
 */
using sync_shared.Domain.Repositories;
using sync_shared.Persistence.Contexts.Repositories;
using sync_shared.Persistence.Contexts.Repositories.Persistence;
using sync_shared.Persistences.Contexts;
using System;
using System.IO;
using System.Threading.Tasks;

namespace sync_shared.Persistences
{
    /// <summary>
    /// For migration...
    /// Add-Migration InitialCreate -OutputDir Persistences/Contexts/Migrations
    /// Update-Database
    /// 
    /// pm> Add-Migration InitialCreate -OutputDir Persistences/Contexts/Migrations
    /// Microsoft.EntityFrameworkCore.Design required for the command 'add-migration'
    /// 
    /// pm> Install-Package Microsoft.EntityFrameworkCore.Design
    /// 
    /// </summary>
    ///
    public class AppDbStore : IDisposable
    {
        /// <summary>
        /// Static, so the full path set by the latest constructor is what GetDatabaseFile and every
        /// instance see; before any construction it holds only the bare file name.
        /// </summary>
        private static string _databaseFile = "base-offline.db";

        private AppDbContext      _dbContext;
        private IUnitOfWork       _unitwork;

        private ITrackOperationRepository _trackerOperations;
        private ITrackTableRepository     _trackerTables;

        public static string GetDatabaseFile()
        {
            return _databaseFile;
        }

        public AppDbContext GetContext()
        {
            return _dbContext;
        }

        public IUnitOfWork GetUnitOfWork()
        {
            return _unitwork;
        }

        public ITrackOperationRepository GetTrackerOperation()
        {
            return _trackerOperations;
        }

        public ITrackTableRepository GetTrackerTables()
        {
            return _trackerTables;
        }

        public AppDbStore(string database = "base-offline.db")
        {
            // With the default argument the path is the Documents folder joined with
            // "base-offline.db".
            _databaseFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), database);
            if (!File.Exists(_databaseFile))
            {
                // Close releases the handle opened by File.Create so the context can open the file
                // later.
                File.Create(_databaseFile).Close();
            }
        }

        public async Task<bool> InitializeAsync()
        {
            // Fails only if the file disappeared after construction.
            if (!File.Exists(_databaseFile))
                return false;

            try
            {
                // The unit of work and both repositories get this same context, so they share one
                // change tracker and one SaveChanges.
                _dbContext = new AppDbContext();
                await _dbContext.InitializeAsync();
                _unitwork = new UnitOfWork(_dbContext);
                _trackerOperations = new TrackOperationRepository(_dbContext);
                _trackerTables     = new TrackTableRepository(_dbContext);
            }
            catch (Exception)
            {
                // Any exception turns into a false result instead of propagating; fields assigned
                // before the failure keep their values.
                _dbContext = null;
            }

            return (_dbContext != null);
        }

        public void Dispose()
        {
            _dbContext?.Dispose();
            _dbContext = null;
        }


    }

}
