/*
 * Special folder listing the home items that have a reminder, sorted by ReminderDate from earliest
 * to latest, with a reminder-specific context menu. A change in the reminders category calls
 * MarkAsDirty instead of reloading directly.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.Events;
using Prism.Navigation;
using Meldaza.Models;
using Meldaza.Resx;
using main_shared.ModelsDTO;

namespace Meldaza.ViewModels
{
    public class WithReminderFolderViewModel : SpecialFolderViewModelBase
    {
        public WithReminderFolderViewModel(INavigationService navigationService, IEventAggregator eventAggregator)
            : base(navigationService, eventAggregator)
        {
            ContextActionHelper = new FolderItemContextActionHelper(
                PopupNavigationService,
                new WithReminderContextActionMenu(PopupNavigationService));
            WatchCategory(CategoryType.Reminders, _ => MarkAsDirty());
        }

        #region Parameters

        #endregion

        #region Properties
        protected override FolderItemContextActionHelper ContextActionHelper { get; }

        #endregion

        protected override string FolderName => AppResources.WithReminderFolderName;

        protected override async Task<IEnumerable<HomeItemDTO>> GetItems() =>
             (await MainPageService.ListOfHomeItemWithReminder()).OrderBy(item => item.ReminderDate).ToList();
    }
}
