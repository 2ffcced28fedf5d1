/*
 * Tracks the app's UI culture and the fixed list of languages it supports. SetAppUILanguage checks
 * a locale against GetAvailableLanguages. It then updates CurrentCulture, the culture service and
 * the resource culture, and publishes CultureChangedEvent through Prism's event aggregator so
 * subscribers can refresh. Persisting the choice for the next start is a separate call to
 * SaveLanguage, because setting the language does not save it.
 */
using System;
using System.Linq;
using Prism;
using Prism.Events;
using Meldaza.Resx;
using Xamarin.Forms;
using System.Globalization;
using Prism.Ioc;
using UXDivers.Grial;
using DryIoc;
using Meldaza.Helpers;

namespace Meldaza
{
    public static class LanguageHelper
    {

        private static Language[] _supportedLanguages;

        public class Language
        {
            public Language(string locale, string name)
            {
                this.Locale = locale;
                this.Name = name;
            }

            public string Locale { get; }

            public string Name { get; }
        }

        public static CultureInfo CurrentCulture { get; private set; }

        static LanguageHelper()
        {
            // Holds the device UI culture until SetAppUILanguage replaces it.
            CurrentCulture = CultureInfo.CurrentUICulture;
        }

        public static string GetAppUILanguage()
        {

            var _cultureService = DependencyService.Get<ICultureServiceLocator>().Service;
            var lang = _cultureService.CurrentCulture.TwoLetterISOLanguageName;
            // Reads the culture service's culture rather than the CurrentCulture property, and
            // returns its lowercased two-letter code.
            return _cultureService.CurrentCulture.TwoLetterISOLanguageName.ToLower();
        }

        public static bool SetAppUILanguage(string locale)
        {

            var _cultureService = DependencyService.Get<ICultureServiceLocator>().Service;
            // A null locale means use the culture service's current language if it is supported.
            // For example, "fr" is kept, while "ja" is not in the list and falls back to "en".
            if (locale == null)
            {
                locale = _cultureService.CurrentCulture.TwoLetterISOLanguageName.ToLower();
                if (!GetAvailableLanguages().Any(l => l.Locale == locale))
                {
                    locale = "en";
                }
            }
            else if (!GetAvailableLanguages().Any(l => l.Locale == locale))
            {
                // An explicit unsupported locale returns false and changes no state. Matching is
                // exact, so "EN" is rejected.
                return false;
            }
            // The culture is applied everywhere before the event is published, so subscribers
            // already see the new culture when they handle it.
            CurrentCulture = new CultureInfo(locale);
            _cultureService.SimulateCultureChange(CurrentCulture);
            AppResources.Culture = CurrentCulture;

            var container = PrismApplicationBase.Current.Container;
            container.Resolve<IEventAggregator>()
                .GetEvent<CultureChangedEvent>()
                .Publish(new CultureChangedPayload(locale));
            return true;
        }

        /// <summary>
        /// Keeps the language for the next start (the app reads it from the secure storage then).
        /// </summary>
        public static void SaveLanguage(string locale)
        {
            BlockingBase.GetContainerService().Resolve<mobile_handler.Domain.Platform.Handlers.IMobilePlatformHandler>()
                .SetLanguageToSecureStorage(locale).Forget();
        }

        public static Language[] GetAvailableLanguages()
        {
            // The list is built on first use and the same array is returned on every call, so a
            // change made by one caller is seen by all of them.
            if (_supportedLanguages == null)
            {
                _supportedLanguages = new Language[]
                {
                    new Language("en", "English"),
                    new Language("fr", "Français"),
                    new Language("es", "Español"),
                    new Language("it", "Italiano"),
                    new Language("pt", "Português"),
                    new Language("de", "Deutsch"),
                    new Language("nl", "Nederlands"),
                    new Language("pl", "Polski"),
                };
            }
            return _supportedLanguages;
        }
    }
}
