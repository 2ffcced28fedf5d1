using sync_shared.Domain.Repositories;
using sync_shared.Persistences.Contexts;
using System.Threading.Tasks;

namespace sync_shared.Persistence.Contexts.Repositories
{
    /// <summary>
    /// Saves what the repositories staged on the shared context. Change detection is off on
    /// that context, so it is run here before each save; a save that fails leaves nothing
    /// tracked, so that the next one does not fail on the same rows.
    /// </summary>
    public class UnitOfWork : IUnitOfWork
    {
        private readonly AppDbContext _context;

        public UnitOfWork(AppDbContext context)
        {
            _context = context;
        }

        public void Complete()
        {
            try
            {
                _context.ChangeTracker.DetectChanges();
                _context.SaveChanges();
            }
            catch
            {
                _context.ChangeTracker.Clear();
                throw;
            }
        }

        public async Task CompleteAsync()
        {
            try
            {
                _context.ChangeTracker.DetectChanges();
                await _context.SaveChangesAsync();
            }
            catch
            {
                _context.ChangeTracker.Clear();
                throw;
            }
        }
    }
}
