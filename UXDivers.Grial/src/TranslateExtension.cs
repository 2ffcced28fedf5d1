// Stand-in for the Grial UI kit's Translate markup extension; the kit is not to be had. It gives a
// binding to the app's string for Key, read from the resource class the app puts in its resources
// as "DefaultStringResources" in the culture service's culture, and read again when that culture
// changes.
using System.ComponentModel;
using System.Reflection;
using System.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace UXDivers.Grial
{
    [ContentProperty(nameof(Key))]
    public class TranslateExtension : IMarkupExtension<Binding>
    {
        public string Key { get; set; }

        public IValueConverter Converter { get; set; }

        public Binding ProvideValue(IServiceProvider serviceProvider) =>
            new Binding($"[{Key}]", BindingMode.OneWay, Converter, source: Translations.Instance);

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    /// <summary>The source of every Translate binding: the indexer gives the string of a key.</summary>
    internal sealed class Translations : INotifyPropertyChanged
    {
        public static readonly Translations Instance = new Translations();

        private ResourceManager _resources;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>A key with no string shows as itself.</summary>
        public string this[string key] => Resources?.GetString(key, CultureService.Instance.CurrentCulture) ?? key;

        private ResourceManager Resources
        {
            get
            {
                if (_resources == null
                    && Application.Current?.Resources.TryGetValue("DefaultStringResources", out var strings) == true)
                {
                    // A generated resource class keeps its ResourceManager in a static property.
                    _resources = (ResourceManager)strings.GetType()
                        .GetProperty("ResourceManager", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                        ?.GetValue(null);
                }
                return _resources;
            }
        }

        /// <summary>An empty name tells every binding on the indexer to read again.</summary>
        public void Refresh() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
    }
}
