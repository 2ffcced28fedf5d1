/*
 * Provides three long-press actions for a calendar page: set reminder, share and delete. The
 * reminder action asks for a date and time, confirms, and then sets or removes the page's
 * reminder. Sharing sends the page's text when it has any; otherwise it renders the page to a JPEG
 * or PNG temporary file, shares that file and then deletes it. Deleting asks for confirmation,
 * deletes the page through the service and then calls the host's callback so the owning list can
 * update.
 */
using System;
using System.Threading.Tasks;
using main_shared.ModelsDTO.Attributes;
using Rg.Plugins.Popup.Contracts;
using Meldaza.Models;
using Meldaza.Resx;
using sync_shared.Services.OpenAPI.v1;

namespace Meldaza.ViewModels
{
    public class DiaryPageContextActionMenu : FileBasedContextActionMenu<CalendarPageDTO>
    {
        /// <summary>
        /// The host callback receives the deleted page. DairyDetailViewModel passes its RemoveItem
        /// here.
        /// </summary>
        public DiaryPageContextActionMenu(Func<CalendarPageDTO, Task> onDeleteHostAction, IPopupNavigation popupNavigationService)
        {
            OnDeleteHostAction = onDeleteHostAction;
            PopupNavigationService = popupNavigationService;
        }
        
        public override HomeItemType[] ItemTypes { get; } =
        {
            HomeItemType.AgendaPage
        };

        public override string CustomTitle => AppResources.DiaryPageContextMenuTitle;

        protected IPopupNavigation PopupNavigationService { get; }

        protected Func<CalendarPageDTO, Task> OnDeleteHostAction { get; }

        public override HomeItemType GetItemType(CalendarPageDTO item) => HomeItemType.AgendaPage;

        /// <summary>
        /// A new option array is built on each call, and each lambda captures the page it was built
        /// for.
        /// </summary>
        public override Task<OptionsPopupItem[]> GetOptions(CalendarPageDTO item)
        {
            return Task.FromResult(new[]
            {
                new OptionsPopupItem
                {
                    Icon = "\xE936",
                    Title = AppResources.DiaryPageContextMenuSetReminder,
                    AssociatedActionAsync = () => SetReminder(item)
                },
                new OptionsPopupItem
                {
                    Icon = "\xE93E",
                    Title = AppResources.StringShare,
                    AssociatedActionAsync = () => ShareAsImage(item),
                },
                new OptionsPopupItem
                {
                    Icon = "\xE942",
                    Title = AppResources.StringDelete,
                    IsDestructive = true,
                    AssociatedActionAsync = () => DeleteItem(item)
                }
            });
        }

        private async Task SetReminder(CalendarPageDTO item)
        {
            // The picker starts at the page's SerialNo when it has a value, and at the current
            // time otherwise. A picker that returns Success false ends the action with no change.
            var result = await DialogServices.ShowDateTimePicker(AppResources.DiaryPageContextMenuSetReminderMessage, item.SerialNo.GetValueOrDefault(DateTime.Now));
            if (result.Success)
            {
                // A successful pick with no value means the user cleared the date. That selects
                // the cancel wording and, after confirmation, the delete call.
                var isSet = result.Value.HasValue;

                // The picked value fills the message's format placeholder, and it is null when
                // clearing.
                var confirm = await DialogServices.ShowConfirmCancelAsync(AppResources.StringConfirmation, string.Format(isSet ? AppResources.DiaryPageContextMenuSetReminderConfirmSet : AppResources.DiaryPageContextMenuSetReminderConfirmCancel, result.Value));

                if (confirm)
                {
                    // With no date the page's reminder is taken off.
                    if (result.Value.HasValue)
                    {
                        // The DateTime property of the picked DateTimeOffset gives its clock time
                        // without the offset.
                        await ReminderService.SetCalendarPageReminder(item.Id, result.Value.Value.DateTime);
                    }
                    else
                    {
                        await ReminderService.DeleteCalendarPageReminder(item.Id);
                    }
                }
            }
        }

        private async Task ShareAsImage(CalendarPageDTO item)
        {
            // The page is fetched again so the share decision uses its current content.
            var res = await CalendarPageService.GetSingleCalendarPage(
                item.Id, true, false, false, null, false);

            // Content that is empty or only whitespace counts as no text, so the page is shared as
            // an image instead.
            if (res.IsSuccess && !string.IsNullOrWhiteSpace(res.Value.Content))
            {
                await Xamarin.Essentials.Share.RequestAsync(new Xamarin.Essentials.ShareTextRequest
                {
                    Text = res.Value.Content
                });
            }
            else
            {
                var choiceRes = await DialogServices.ShowChoicePopup(AppResources.ShareTypePopupShareDialogMessage,
                    AppResources.StringJpeg, AppResources.StringPng);
                // Dismissing the format choice ends the share before any file is created.
                if (!choiceRes.Success)
                {
                    return;
                }

                // Choice index 0, the first option, gives JPEG, and every other index gives PNG.
                var imgFormart = choiceRes.Value == 0  ? ImageFormatDef.Jpeg : ImageFormatDef.Png;

                // A new GUID name per share keeps separate shares from reusing one cache file. The
                // extension follows the chosen format.
                var sharedImagePath = $"{Guid.NewGuid()}.{(imgFormart == ImageFormatDef.Jpeg ? AppConstants.EditPreviewImageFormat.JPEG : AppConstants.EditPreviewImageFormat.PNG)}";
                var processResult = await CalendarPageService.ShareAsImage(item.Id, imgFormart, sharedImagePath);

                if (processResult.IsSuccess)
                {
                    var result = await PlatformSpecificTools.ShareImage(processResult.Value,
                        AppResources.LabelShareImageTitle);
                    // The success toast appears only when the platform share reports true, and a
                    // false result shows nothing.
                    if (result)
                    {
                        await DialogServices.ShowSuccessToast(AppResources.ShareTypePopupShareDialogSuccessMessage);
                    }
                }
                else
                {
                    await DialogServices.ShowAlert(AppResources.StringError, AppResources.ShareTypePopupShareDialogErrorMessage, AppResources.StringOk);
                }

                // The temporary file is deleted after both a successful and a failed render, once
                // sharing has been attempted.
                PlatformSpecificTools.DeleteCacheFile(sharedImagePath);
            }
        }

        private async Task DeleteItem(CalendarPageDTO item)
        {
            var confirm = await DialogServices.ShowConfirmCancelAsync(AppResources.StringConfirmation, AppResources.DiaryPageContextMenuDeleteConfirmation);

            if (confirm)
            {
                // The page is deleted on the service first, so the host removes it from its list
                // only after that call returns. If the user cancels, neither step runs.
                await CalendarPageService.DeleteCalendarPage(item.Id);
                await OnDeleteHostAction.Invoke(item);
            }
        }
    }
}
