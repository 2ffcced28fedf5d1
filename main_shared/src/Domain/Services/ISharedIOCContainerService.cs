/*
 * Declares container setup in stages: registration before authentication, a registration that
 * depends on being authenticated, and register and unregister calls for a receiver, with the
 * DryIoc IContainer exposed as PlatformContainer.
 */
using DryIoc;
using System.Threading.Tasks;

namespace main_shared.Domain.Services
{
    public interface ISharedIOCContainerService
    {

        Task RegisterServicesBeforeAuthentification();
        Task<bool> RegisterServicesIfAuthentificated();
        bool RegisterServicesForReceiver();
        bool UnRegisterServicesReceiver();
        IContainer PlatformContainer { get; }
    }
}
