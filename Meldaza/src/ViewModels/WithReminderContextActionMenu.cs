/*
 * Builds the menu for the list of items that carry a reminder, offering browse and reminder
 * removal. Removal confirms first and then takes one of two saver calls. Folders have a null
 * reminder assigned, while every other kind has its reminder and notification deleted. The outcome
 * is reported only by toast; the item and its row are not changed here.
 */
using Meldaza.Resx;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using System.Linq;
using System.Threading.Tasks;
using Meldaza.Models;

namespace Meldaza.ViewModels
{
    public class WithReminderContextActionMenu : FileBasedContextActionMenu<FolderItemViewModel>
    {
        public WithReminderContextActionMenu(IPopupNavigation popupNavigationService) => PopupNavigationService = popupNavigationService;

        /// <summary>
        /// This menu accepts the widest set of kinds in these menus, including SpreadSheet and
        /// Document.
        /// </summary>
        public override HomeItemType[] ItemTypes => new HomeItemType[]
        {
            HomeItemType.FlashCard, HomeItemType.Note, HomeItemType.Card, HomeItemType.Folder,
            HomeItemType.FlashCardFolder, HomeItemType.SpreadSheet, HomeItemType.Document, HomeItemType.RichText
        };

        public override HomeItemType GetItemType(FolderItemViewModel item)
            => item.HomeTypeDef;

        public override string CustomTitle
            => null;

        protected IPopupNavigation PopupNavigationService { get; }

        public override Task<OptionsPopupItem[]> GetOptions(FolderItemViewModel item)
            => Task.FromResult(new OptionsPopupItem[]
            {
                new OptionsPopupItem{ Icon = "\uE917", Title = AppResources.WithReminderContextActionMenuBrowse, AssociatedActionAsync = () => BrowseItem(item) },
                new OptionsPopupItem{ Icon = "\uE942", Title = AppResources.WithReminderContextActionMenuDelete, AssociatedActionAsync = () => DeleteReminder(item), IsDestructive=true }
            }.ToArray());

        /// <summary>
        /// The tap command runs synchronously, and a completed task is returned so the method fits
        /// AssociatedActionAsync.
        /// </summary>
        private Task BrowseItem(FolderItemViewModel item)
        {
            item.ItemTappedCommand.Execute(item);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Both branches handle failure the same way: IsCancelled shows the cancelled text, and
        /// anything else shows the plain failure text.
        /// </summary>
        private async Task DeleteReminder(FolderItemViewModel item)
        {
            bool delete = await MessengerService.ConfirmDestructiveAction(item.Title, AppResources.ContextActionMenuDeleteConfirmation);
            if (!delete) return;
            
            // Folders go through the folder reminder assignment, and every other kind goes through
            // the item reminder delete.
            if (item.HomeTypeDef == HomeItemType.Folder)
            {
                var updateResult = await mobile_handler.Model.Saver.Get().AssignReminderToFolderAsync(item.HomeItemId, null);
                if (updateResult.IsSucceed)
                {
                    MessengerService.ToastMessage(AppResources.FolderDeleteReminderSuccessToast);
                }
                else
                    MessengerService.ToastMessage(updateResult.IsCancelled ? Resx.AppResources.OperationCanceled
                                                                        : Resx.AppResources.OperationFailed);
            }
            else
            {
                var updateResult = await mobile_handler.Model.Saver.Get().DeleteReminderAndNotificationForItemAsync(item.HomeItemId);
                if (updateResult.IsSucceed)
                {
                    // Only FlashCard, Note, FlashCardFolder and Card have success texts. A
                    // successful removal for SpreadSheet, Document or RichText shows no toast.
                    if (item.HomeTypeDef == HomeItemType.FlashCard)
                        MessengerService.ToastMessage(AppResources.FlashCardDeleteReminderSuccessToast);
                    else if (item.HomeTypeDef == HomeItemType.Note)
                        MessengerService.ToastMessage(AppResources.NoteDeleteReminderSuccessToast);
                    else if (item.HomeTypeDef == HomeItemType.FlashCardFolder)
                        MessengerService.ToastMessage(AppResources.DeckDeleteReminderSuccessToast);
                    else if (item.HomeTypeDef == HomeItemType.Card)
                        MessengerService.ToastMessage(AppResources.CardDeleteReminderSuccessToast);
                }
                else
                    MessengerService.ToastMessage(updateResult.IsCancelled ? Resx.AppResources.OperationCanceled
                                                                        : Resx.AppResources.OperationFailed);
            }
        }
    }
}
