/*
 * Drives a language-selection popup. It wraps every available language in a LanguageModelWrapper
 * and flags the one whose Locale matches the current language. The popup closes with the chosen
 * language, or with null when it is closed.
 */
using System.Linq;
using System.Windows.Input;
using Prism.Mvvm;
using Meldaza.Helpers;
using Meldaza.Services;

namespace Meldaza.ViewModels
{
    public class SelectLanguagePopupViewModel : BlockingBase
    {
        private LanguageModelWrapper[] _languages;

        public SelectLanguagePopupViewModel(LanguageHelper.Language currentLanguage, PopupHelper<LanguageHelper.Language> helper)
        {
            PopupHelper = helper;
            SelectCommand = new XCommand<LanguageModelWrapper>(OnSelectCommand);
            CloseCommand = new XCommand(() => { PopupHelper.ClosePopup(null); });

            var languages = LanguageHelper.GetAvailableLanguages();
            Languages = languages.Select(x => new LanguageModelWrapper(x)).ToArray();

            if (currentLanguage != null)
            {
                // Only the first wrapper with a matching locale is flagged. A null current
                // language or no match leaves every entry unselected.
                var found = Languages.Where(x => x.Id == currentLanguage.Locale).FirstOrDefault();
                if (found != null)
                {
                    found.IsSelected = true;
                }
            }
        }

        private PopupHelper<LanguageHelper.Language> PopupHelper { get; }

        public ICommand SelectCommand { get; }

        public ICommand CloseCommand { get; }

        public LanguageModelWrapper[] Languages
        {
            get { return _languages; }
            set { SetProperty(ref _languages, value); }
        }

        private void OnSelectCommand(LanguageModelWrapper language)
        {
            // Returns the wrapped language object itself, not the wrapper, to the popup's caller.
            PopupHelper.ClosePopup(language.Dto);
        }
    }

    /// <summary>
    /// Adapts a language for binding by exposing its name and locale along with a changeable
    /// selection flag.
    /// </summary>
    public class LanguageModelWrapper : BindableBase
    {
        private bool _isSelected;

        public LanguageModelWrapper(LanguageHelper.Language dto)
        {
            Dto = dto;
        }

        public LanguageHelper.Language Dto { get; }

        public string Language => Dto.Name;

        public string Id => Dto.Locale;

        public bool IsSelected
        {
            get => _isSelected;
            set { SetProperty(ref _isSelected, value); }
        }
    }
}
