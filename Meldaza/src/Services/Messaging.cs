using System.Threading.Tasks;

namespace Meldaza.Services
{
    /// <summary>
    /// The system alert of the code base the trash view model comes from (got through
    /// DependencyService): an alert with accept and cancel that tells which was chosen. The app's
    /// DialogServices stands behind it; the tag names the alert for analytics and is not shown.
    /// </summary>
    public interface IAlertService
    {
        Task<bool> DisplayAlert(string title, string message, string accept, string cancel, string tag);
    }
}
