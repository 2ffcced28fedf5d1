// Stand-in for Prism's INavigationParameters / NavigationParameters: the key/value pairs handed
// from page to page, with the navigation mode Prism adds to them.
using System.Collections;
using System.Globalization;

namespace Prism.Navigation
{
    /// <summary>
    /// Prism's interface also has Count, Keys, an indexer and GetValues; this one has only these
    /// members.
    /// </summary>
    public interface INavigationParameters
    {
        void Add(string key, object value);
        bool ContainsKey(string key);

        /// <summary>The value under the key as T; default(T) when the key is missing.</summary>
        T GetValue<T>(string key);

        bool TryGetValue<T>(string key, out T value);
    }

    public class NavigationParameters : INavigationParameters, IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        internal NavigationMode? NavigationMode { get; set; }

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => _entries.Any(e => e.Key == key);

        public T GetValue<T>(string key) => TryGetValue(key, out T value) ? value : default;

        public bool TryGetValue<T>(string key, out T value)
        {
            foreach (var entry in _entries)
            {
                if (entry.Key == key && TryConvert(entry.Value, out value))
                    return true;
            }
            value = default;
            return false;
        }

        private static bool TryConvert<T>(object source, out T value)
        {
            value = default;
            if (source is T typed)
            {
                value = typed;
                return true;
            }
            if (source == null)
                return !typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null;

            var target = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            try
            {
                if (target.IsEnum)
                    value = (T)(source is string name ? Enum.Parse(target, name) : Enum.ToObject(target, source));
                else if (source is IConvertible)
                    value = (T)Convert.ChangeType(source, target, CultureInfo.InvariantCulture);
                else
                    return false;
                return true;
            }
            catch (Exception e) when (e is InvalidCastException || e is FormatException || e is ArgumentException || e is OverflowException)
            {
                return false;
            }
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class INavigationParametersExtensions
    {
        /// <summary>New when the page is navigated to forward, Back when a page above it was closed.</summary>
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters) =>
            (parameters as NavigationParameters)?.NavigationMode
            ?? throw new ArgumentException("These parameters were not given by a navigation.", nameof(parameters));
    }
}
