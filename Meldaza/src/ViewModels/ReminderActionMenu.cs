/*
 * Context menu for reminder appointments in the calendar. It matches items whose type is Reminder
 * and offers to open the related page, change the reminder date or remove the reminder. Each
 * action works on the appointment's ReminderItem. The edit and delete paths stop quietly on cancel
 * or on a failed save, and show a message only on success.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Prism.Navigation;
using Meldaza.Helpers;
using Meldaza.Models;
using Meldaza.Resx;
using main_shared.ModelsDTO.Attributes;
using Rg.Plugins.Popup.Contracts;

namespace Meldaza.ViewModels
{
    public class ReminderActionMenu : ContextActionMenu<ExtendedScheduleAppointment>
    {
        public ReminderActionMenu(INavigationService navigationService, IPopupNavigation popupNavigationService)
        {
            this.NavigationService = navigationService;
            this.PopupNavigationService = popupNavigationService;
        }

        public override bool Match(ExtendedScheduleAppointment item)
        {
            // Appointments of any other CalendarType do not match.
            return item.Type == CalendarType.Reminder;
        }

        public override string CustomTitle => AppResources.ReminderActionMenuTitle;

        public INavigationService NavigationService { get; }
        public IPopupNavigation PopupNavigationService { get; }

        public override Task<OptionsPopupItem[]> GetOptions(ExtendedScheduleAppointment item)
        {
            return Task.FromResult(new[]
            {
                new OptionsPopupItem
                {
                    Icon = "\uE91B",
                    Title = AppResources.ReminderActionMenuViewPage,
                    AssociatedAction = () => this.ShowFile(item)
                },
                new OptionsPopupItem
                {
                    Icon = "\uE936",
                    Title = AppResources.ReminderActionMenuEditReminder,
                    AssociatedActionAsync = () => this.EditReminder(item)
                },
                new OptionsPopupItem
                {
                    Icon = "\uE942",
                    Title = AppResources.ReminderActionMenuDeleteReminder,
                    IsDestructive = true,
                    AssociatedActionAsync = () => this.DeleteItem(item)
                }
            }.ToArray());
        }

        private Task ShowFile(ExtendedScheduleAppointment item)
        {
            // Navigation goes to the page of the home item behind the reminder, not to the
            // appointment itself.
            return NavigationHelper.Instance.NavigateToItemPage(item.ReminderItem, this.NavigationService);
        }

        private async Task EditReminder(ExtendedScheduleAppointment item)
        {
            var homeItem = item.ReminderItem;

            // The picker starts from the current reminder date; a null result means the user
            // cancelled, and nothing is changed.
            var selectedDate = await this.ShowSelectDateTime(homeItem.ReminderDate);
            if(selectedDate == null)
            {
                return;
            }
            // The new date is written to the home item first, and the item is then saved through
            // UpdateTitle.
            homeItem.ReminderDate = selectedDate;

            var result = await this.HomeItemService.UpdateTitle(homeItem);
            // A failed save returns without the success message.
            if(result.ErrorCode != ErrorCode.NoError)
            {
                return;
            }
            // The success text includes the item's title.
            await this.ShowItemUpdated(AppResources.ReminderActionMenuEditReminderSucceeded, homeItem.Title);
        }

        private async Task DeleteItem(ExtendedScheduleAppointment item)
        {
            // The reminder stays unless the user accepts the destructive confirmation.
            if (!await this.ShowDangerousActionConfirmationPopup(AppResources.ReminderItemDeleteConfirmationTitle,
                AppResources.ReminderItemDeleteConfirmationMessage,
                AppResources.AcceptDeleteMessage))
            {
                return;
            }

            // Removes only the reminder, whatever kind of page the item is.
            var result = await mobile_handler.Model.Saver.Get().DeleteReminderAndNotificationForItemAsync(item.ReminderItem.HomeItemId);
            // On failure nothing is shown; the success message appears only after the reminder and
            // its notification were removed.
            if(result.IsFailed)
            {
                return;
            }
            await this.ShowItemDeleted(AppResources.ReminderActionMenuRemoveReminderSucceeded);
        }
    }
}
