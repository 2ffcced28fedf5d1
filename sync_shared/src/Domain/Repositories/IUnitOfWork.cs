/*
 * Declares a unit of work that can be completed either synchronously or through an awaited Task.
 */
using System.Threading.Tasks;

namespace sync_shared.Domain.Repositories
{
    public interface IUnitOfWork
    {
        void Complete();
        Task CompleteAsync();
    }
}
