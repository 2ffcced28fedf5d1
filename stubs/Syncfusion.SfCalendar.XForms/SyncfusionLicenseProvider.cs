// Stand-in for Syncfusion.Licensing (SyncfusionLicenseProvider), which NuGet serves only with a paid
// licence. The stand-in views need no key: registering one does nothing. It is the vendor's check,
// not this app's.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}
