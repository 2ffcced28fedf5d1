// Stand-in for Xamarin.Essentials Preferences and SecureStorage: the NuGet build throws on this
// platform. Each keeps its values in a JSON file under FileSystem.AppDataDirectory, written on every
// change, so they last from one run to the next.
using System.Text.Json;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        private static readonly KeyValueFile Store = new KeyValueFile("preferences.json");

        public static string Get(string key, string defaultValue) => Store.Get(key) ?? defaultValue;

        public static void Set(string key, string value) => Store.Set(key, value);
    }

    public static class SecureStorage
    {
        private static readonly KeyValueFile Store = new KeyValueFile("securestorage.json");

        /// <summary>Null when the key was never set, as on a device.</summary>
        public static Task<string> GetAsync(string key) => Task.FromResult(Store.Get(key));

        public static Task SetAsync(string key, string value)
        {
            Store.Set(key, value ?? throw new ArgumentNullException(nameof(value)));
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => Store.Set(key, null);
    }

    internal sealed class KeyValueFile
    {
        private readonly string _name;
        private readonly object _lock = new object();

        public KeyValueFile(string name) => _name = name;

        private string FilePath => Path.Combine(FileSystem.AppDataDirectory, _name);

        private Dictionary<string, string> Read() =>
            File.Exists(FilePath)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
                : new Dictionary<string, string>();

        public string Get(string key)
        {
            lock (_lock)
            {
                return Read().TryGetValue(key, out var value) ? value : null;
            }
        }

        /// <summary>A null value removes the key; returns whether the key was there.</summary>
        public bool Set(string key, string value)
        {
            lock (_lock)
            {
                var values = Read();
                var had = values.Remove(key);
                if (value != null)
                {
                    values[key] = value;
                }
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
                return had;
            }
        }
    }
}
