/*
 * Builds the per-item menu of the trash view, offering show, restore and delete for good. Delete
 * and restore both confirm with the user and then call the saver. On success they remove the row
 * from its parent and raise a main-category change before showing a toast. Their success texts are
 * formatted with a kind name, so every item kind gets a message; kinds without a name of their own
 * fall back to the page text.
 */
using Meldaza.Models;
using Meldaza.Resx;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using System;
using System.Linq;
using System.Threading.Tasks;
using main_shared;

namespace Meldaza.ViewModels
{
    public class TrashContextActionMenu : FileBasedContextActionMenu<FolderItemViewModel>
    {
        public TrashContextActionMenu(IPopupNavigation popupNavigation) => PopupNavigation = popupNavigation;

        /// <summary>
        /// Unlike the trash folder menu, this list includes RichText.
        /// </summary>
        public override HomeItemType[] ItemTypes => new HomeItemType[]
        {
            HomeItemType.FlashCard, HomeItemType.Note, HomeItemType.Card, HomeItemType.Folder, HomeItemType.RichText
        };

        public override HomeItemType GetItemType(FolderItemViewModel item)
            => item.HomeTypeDef;

        public override string CustomTitle
            => AppResources.TrashContextActionMenuOptionsTitle;

        protected IPopupNavigation PopupNavigation { get; }

        /// <summary>
        /// The menu order is show, restore, delete. Only delete is marked destructive, although
        /// restore also uses the destructive confirmation dialog.
        /// </summary>
        public override Task<OptionsPopupItem[]> GetOptions(FolderItemViewModel item)
            => Task.FromResult(new OptionsPopupItem[]
            {
                new OptionsPopupItem{ Icon = "\uE91B", Title = AppResources.TrashContextActionMenuShowFile, AssociatedAction = () => ShowFile(item) },
                new OptionsPopupItem{ Icon = "\uE91C", Title = AppResources.TrashContextActionMenuRestoreFile, AssociatedActionAsync = () => RestoreItem(item) },
                new OptionsPopupItem{ Icon = "\uE942", Title = AppResources.TrashContextActionMenuDeleteFile, IsDestructive=true, AssociatedActionAsync = () => DeleteItem(item) }
            }.ToArray());

        /// <summary>
        /// There is no null check here, unlike the shared-items menu, so the item is expected to
        /// have a tap command.
        /// </summary>
        private void ShowFile(FolderItemViewModel item) => item.ItemTappedCommand.Execute(item); 
        

        private async Task DeleteItem(FolderItemViewModel item)
        {
            // Items flagged as not deletable for good get the restore warning and never reach the
            // confirmation dialog.
            if (!item.CanBeDeletedPermanentlyFromTrash)
            {
                MessengerService.ToastMessage(AppResources.TrashFolderContextActionMenuRestoreWarning);
                return;
            }
            bool delete = await MessengerService.ConfirmDestructiveAction(item.Title, GetDeleteMessages(item.HomeTypeDef).confirmMsg);

            if (!delete) return;
            // On failure, IsCancelled selects the cancelled text, and any other failure shows the
            // plain failure text.
            var deleteResult = await mobile_handler.Model.Saver.Get().DeleteNoteOrDeckOrFldAsync(item.HomeItemId);
            if (deleteResult.IsSucceed)
            {
                // The row is dropped locally and a main-category change is raised, so listeners
                // for category changes are told.
                item.DeleteItemFromParent();
                ModelChangeNotifier.NotifyMainCategoryChanged();
                MessengerService.ToastMessage(GetDeleteMessages(item.HomeTypeDef).successMsg);
                AnalyticService.TrackDeletedItem(AppResources.HomeTabTrash, item.Title);
            }
            else
                MessengerService.ToastMessage(deleteResult.IsCancelled ? Resx.AppResources.OperationCanceled
                                                                        : Resx.AppResources.OperationFailed);
        }

        /// <summary>
        /// The confirmation comes before the folder check. An item whose current folder matches the
        /// trash name is therefore refused only after the user has agreed.
        /// </summary>
        private async Task RestoreItem(FolderItemViewModel item)
        {
            // Restoring also asks first, with the restore confirmation text.
            bool restore = await MessengerService.ConfirmDestructiveAction(item.Title, GetRestoreMessages(item.HomeTypeDef).confirmMsg);
            if (!restore) return;
            // The comparison ignores case and culture when matching the item's folder name against
            // the localized trash name.
            if (item.CurrentFolder.Equals(AppResources.Trash, StringComparison.InvariantCultureIgnoreCase))
            {
                MessengerService.ToastMessage(AppResources.TrashFolderContextActionMenuRestoreWarning);
                return;
            }
            // The saver takes an array, so the single item is wrapped and passed as a HomeItemDTO.
            var restoreResult = await mobile_handler.Model.Saver.Get().RestoreHomeItemsAsync(new HomeItemDTO[] { item });
            if (restoreResult.IsSucceed)
            {
                // A restored item leaves the trash list, so its row is removed just as for a
                // delete.
                item.DeleteItemFromParent();
                ModelChangeNotifier.NotifyMainCategoryChanged();
                MessengerService.ToastMessage(GetRestoreMessages(item.HomeTypeDef).successMsg);
            }
            else
                MessengerService.ToastMessage(restoreResult.IsCancelled ? Resx.AppResources.OperationCanceled
                                                                        : Resx.AppResources.OperationFailed);
        }
       

        /// <summary>
        /// The confirmation and the success text of deleting an item of this kind for good.
        /// </summary>
        private (string confirmMsg, string successMsg) GetDeleteMessages(HomeItemType type) =>
            (AppResources.TrashOrMemoConfirmationSingularPopupText, string.Format(AppResources.TrashOrMemoDeletionSingularSuccessfully, KindName(type)));

        /// <summary>
        /// For example, restoring a Card formats the restore success text with the single card
        /// name, while a Folder or RichText item gets the page text.
        /// </summary>
        private (string confirmMsg, string successMsg) GetRestoreMessages(HomeItemType type) =>
            (AppResources.TrashPageRestoreConfirmationPopupText, string.Format(AppResources.TrashContextActionMenuRestoreSingularSuccessfully, KindName(type)));

        /// <summary>
        /// Only Note, Card and FlashCard have their own names. Every other kind, including Folder
        /// and RichText, maps to the page text instead of throwing.
        /// </summary>
        private static string KindName(HomeItemType type) => type switch
        {
            HomeItemType.Note => AppResources.SingleNoteText,
            HomeItemType.Card => AppResources.SingleCardText,
            HomeItemType.FlashCard => AppResources.SingleFlashCardText,
            _ => AppResources.SinglePageTextMAJ
        };
    }
}
