namespace mobile_handler.Domain.Models
{
    /// <summary>
    /// Informations about the application and the device it runs on.
    /// </summary>
    public class MobileVersion
    {
        public string AppVersion { get; set; }

        /// <summary>
        /// Identifies the device, so one account on several devices can be told apart.
        /// </summary>
        public string AppDeviceUUID { get; set; }

        public string AppPlateform { get; set; }

        public string AppOsVersion { get; set; }

        public string AppLocale { get; set; }

        public string AppBrand { get; set; }

        public string AppModel { get; set; }

        public string AppScreenSize { get; set; }
    }
}
