/*
 * Declares typed reading and writing of settings by string key, plus device-settings
 * synchronisation, initialisation and version reporting.
 */
using mobile_handler.Domain.Models;
using System.Threading.Tasks;
using sync_shared.Domain.Models;

namespace main_shared.Domain.Plateform
{
    public interface ISettingsPlatformService
    {
        MobileVersion GetMobileCompleteVersion();
        MobileVersion GetMobileVersion();

        /// <summary>
        /// The int, bool and float getters return nullable types, so callers must handle null; the
        /// string getter returns a plain string.
        /// </summary>
        Task<int?> GetPropertyToIntAsync(string key);

        Task<bool?> GetPropertyToBoolAsync(string key);

        Task<string> GetPropertyToStringAsync(string key);

        Task<float?> GetPropertyToFloatAsync(string key);

        Task<bool> IsPropertyExitsAsync(string key);

        /// <summary>
        /// Each setter returns a task of bool rather than a plain Task.
        /// </summary>
        Task<bool> SetPropertyFromBoolAsync(string key, bool value);

        Task<bool> SetPropertyFromStringAsync(string key, string value);

        Task<bool> SetPropertyFromIntAsync(string key, int value);

        Task<bool> SetPropertyFromFloatAsync(string key, float value);

        Task<bool> SynchronisePlateformSettingsWithDeviceSettingsAsync();

        Task<bool> InitSettingsPlateformAndDevices();

        Task<DeviceSetting> GetCurrentDeviceSetting();

        Task UpdateDeviceSettingsAsync(string deviceid, DeviceSetting deviceSetting);

        /// <summary>
        /// The note and card term updates take the same three strings in the same order:
        /// notrevised, onrevised, revised.
        /// </summary>
        Task<bool> UpdateNoteTerms(string notrevised, string onrevised, string revised);

        Task<bool> UpdateCardTerms(string notrevised, string onrevised, string revised);

        Task UpdateDeviceSettingsVersions();



    }
}
