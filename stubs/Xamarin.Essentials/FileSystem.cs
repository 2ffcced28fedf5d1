// Stand-in for Xamarin.Essentials FileSystem: the NuGet build throws on this platform. The app's
// data folder is the one its own database uses (Documents under HOME, as the files folder of the
// app is on Android); MELDAZA_DATA_DIR, when set, names it instead.
namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get
            {
                var dir = Environment.GetEnvironmentVariable("MELDAZA_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }
}
