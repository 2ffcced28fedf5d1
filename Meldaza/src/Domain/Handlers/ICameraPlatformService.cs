/*
 * Contract for platform code: a library version, camera readiness, an awaited camera view given
 * words, and a calendar permission check.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Meldaza.Domain.Handlers
{
    public interface ICameraPlatformService
    {
        string LibraryVersion();
        bool IsCameraReady();
        Task<bool> OpenCameraViewOnToAsync(IEnumerable<string> listNewWord);
        bool GetCalendarPermissionForIOS17();
    }
}
