using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Meldaza.Helpers;
using Meldaza.Resx;
using Prism.Mvvm;

namespace Meldaza.ViewModels.GeneralPopups
{
    /// <summary>
    /// A slide of a tutorial or welcome popup: its title and text.
    /// </summary>
    public class TutorialItem
    {
        public TutorialItem(string title, string subtitle)
        {
            Title = title;
            Subtitle = subtitle;
        }

        public string Title { get; }

        public string Subtitle { get; }
    }

    /// <summary>
    /// The slides of a tutorial popup: the button goes to the next slide and, on the last one,
    /// closes the popup with true; the close cross closes it with false.
    /// </summary>
    public abstract class TutorialPopupViewModelBase : BindableBase
    {
        private TutorialItem _currentItem;

        protected TutorialPopupViewModelBase(PopupHelper<bool> helper, string lastButtonText, params TutorialItem[] items)
        {
            PopupHelper = helper;
            LastButtonText = lastButtonText;
            Items = items.ToList();
            // Starts on the first slide, or on null when there are none.
            CurrentItem = Items.FirstOrDefault();
            ButtonCommand = new XCommand(OnButtonCommand);
            CloseCommand = new XCommand(() => PopupHelper.ClosePopupAsync(false));
        }

        /// <summary>
        /// The slides' texts are the resources of the two keys numbered 1 to count.
        /// </summary>
        protected TutorialPopupViewModelBase(PopupHelper<bool> helper, string lastButtonText, string titleKey, string subtitleKey, int count)
            : this(helper, lastButtonText, Enumerable.Range(1, count)
                .Select(i => new TutorialItem(AppResources.ResourceManager.GetString(titleKey + i, AppResources.Culture), AppResources.ResourceManager.GetString(subtitleKey + i, AppResources.Culture)))
                .ToArray())
        {
        }

        protected PopupHelper<bool> PopupHelper { get; }

        private string LastButtonText { get; }

        public List<TutorialItem> Items { get; }

        public TutorialItem CurrentItem
        {
            get => _currentItem;
            set
            {
                if (SetProperty(ref _currentItem, value))
                {
                    // ButtonText depends on the current slide, so it is raised as well.
                    RaisePropertyChanged(nameof(ButtonText));
                }
            }
        }

        /// <summary>
        /// TutorialItem compares by reference, so IndexOf finds this exact slide. With no slides,
        /// IndexOf gives -1 and -1 &gt;= -1 holds, so the first press closes the popup.
        /// </summary>
        private bool IsLastItem => Items.IndexOf(CurrentItem) >= Items.Count - 1;

        public string ButtonText => IsLastItem ? LastButtonText : AppResources.ProfileQuestionsPageNext;

        public ICommand ButtonCommand { get; }

        public ICommand CloseCommand { get; }

        protected virtual Task OnButtonCommand()
        {
            if (IsLastItem)
            {
                return PopupHelper.ClosePopupAsync(true);
            }

            // Relies on each slide being a distinct instance. IndexOf returns the first match, so
            // a slide listed twice would send the button back to its first place.
            CurrentItem = Items[Items.IndexOf(CurrentItem) + 1];
            return Task.CompletedTask;
        }
    }

    public class WelcomeNewUserPopupViewModel : TutorialPopupViewModelBase
    {
        public WelcomeNewUserPopupViewModel(PopupHelper<bool> helper)
            : base(helper, AppResources.TutorialPopupPageCloseButtonText, "WelcomePopUpNewUserTitle", "WelcomePopUpNewUserSubTitle", 5)
        {
        }
    }

    public class WelcomeOldUserPopupViewModel : TutorialPopupViewModelBase
    {
        public WelcomeOldUserPopupViewModel(PopupHelper<bool> helper)
            : base(helper, AppResources.TutorialPopupPageCloseButtonText, "WelcomePopUpOldUserTitle", "WelcomePopUpOldUserSubTitle", 5)
        {
        }
    }

    public class TutorialScanPopupViewModel : TutorialPopupViewModelBase
    {
        public TutorialScanPopupViewModel(PopupHelper<bool> helper)
            : base(helper, AppResources.QuickTipScanPopupPageGotItButton, "ScanTutorialPopupTitle", "ScanTutorialPopupSubTitle", 3)
        {
        }
    }

    public class TutorialDirectSharingPopupViewModel : TutorialPopupViewModelBase
    {
        public TutorialDirectSharingPopupViewModel(PopupHelper<bool> helper)
            : base(helper, AppResources.NewDeckPopupPageGotIt, "DirectSharingPopupTitle", "DirectSharingPopupSubTitle", 4)
        {
        }
    }

    public class FlashcardTutorialPopupViewModel : TutorialPopupViewModelBase
    {
        public FlashcardTutorialPopupViewModel(PopupHelper<bool> helper)
            : base(helper, AppResources.StringCamHelpFCGotItText, "FlashcardTutorialPopupTitle", "FlashcardTutorialPopupSubTitle", 3)
        {
        }
    }
}

namespace Meldaza.ViewModels
{
    using Meldaza.ViewModels.GeneralPopups;

    /// <summary>
    /// The scan quick tip: its three hints, with a "don't show again" tick.
    /// </summary>
    public class TutorialPopupViewModel : TutorialPopupViewModelBase
    {
        /// <summary>
        /// Only held here. The base class never reads it, so whoever shows the popup must read it
        /// after it closes.
        /// </summary>
        private bool _notShowAgain;

        public TutorialPopupViewModel(PopupHelper<bool> helper)
            : base(helper, AppResources.QuickTipScanPopupPageGotItButton,
                new TutorialItem(AppResources.QuickTipScanPopupPageTitle, AppResources.QuickTipScanPopupPageFirstLabel),
                new TutorialItem(AppResources.QuickTipScanPopupPageTitle, AppResources.QuickTipScanPopupPageSecondLabel),
                new TutorialItem(AppResources.QuickTipScanPopupPageTitle, AppResources.QuickTipScanPopupPageThirdLabel))
        {
        }

        public bool NotShowAgain
        {
            get => _notShowAgain;
            set => SetProperty(ref _notShowAgain, value);
        }
    }
}
