/*
 * Base for the menus of special folders such as Unfiled and Favorites. It replaces the inherited
 * delete option with one that confirms, deletes by home item id and signals the deletion through
 * the model change notifier. Subclasses choose the category, which here only selects the analytics
 * section name, and may override the confirmation and success texts per item kind.
 */
using main_shared;
using Meldaza.Models;
using Meldaza.Resx;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using System;
using System.Threading.Tasks;

namespace Meldaza.ViewModels
{
    public abstract class SpecialFolderContextActionMenuBase : FolderContextActionMenuBase
    {
        public SpecialFolderContextActionMenuBase(IPopupNavigation popupNavigationService) : base(popupNavigationService) { }

        /// <summary>
        /// Unfiled sends the Unfiled tab name to analytics, and any other value sends the Favorites
        /// tab name.
        /// </summary>
        protected abstract CategoryType SpecialFolderCategory { get; }

        /// <summary>
        /// A null title falls back to the generic delete text.
        /// </summary>
        protected override OptionsPopupItem GetDeleteOption(FolderItemViewModel item, string title = null)
            => new OptionsPopupItem
            {
                Icon = "\uE942",
                Title = title ?? AppResources.StringDelete,
                IsDestructive = true,
                AssociatedActionAsync = () => DeleteItem(item)
            };

        private async Task DeleteItem(FolderItemViewModel item)
        {
            // The texts are looked up from FolderType before the dialog opens, so a kind outside
            // the switch throws NotSupportedException before the user is asked anything.
            bool delete = await MessengerService.ConfirmDestructiveAction(item.Title, GetDeleteMessages(item.FolderType).confirmMsg);
            if (delete is not true) return;
            var deleteResult = await mobile_handler.Model.Saver.Get().DeleteNoteOrDeckOrFldAsync(item.HomeItemId);
            // The null-conditional checks treat a null result as a failure. Because IsCancelled is
            // then not true, that failure shows the plain failure text.
            if (deleteResult?.IsSucceed is true)
            {
                // The deletion is announced by id through the notifier instead of removing the row
                // directly.
                ModelChangeNotifier.NotifyDeleted(item.HomeItemId);
                MessengerService.ToastMessage(GetDeleteMessages(item.FolderType).successMsg);
                AnalyticService.TrackDeletedItem(SpecialFolderCategory == CategoryType.Unfiled ? AppResources.HomeTabUnfiled : AppResources.HomeTabFavorites, item.Title);
            }
            else
                MessengerService.ToastMessage(deleteResult?.IsCancelled is true ? Resx.AppResources.OperationCanceled
                                                                    : Resx.AppResources.OperationFailed);
        }

        /// <summary>
        /// Virtual so that a subclass can supply its own texts. Only Note, Card, FlashCard and
        /// FlashCardFolder are mapped; any other kind throws.
        /// </summary>
        protected virtual (string confirmMsg, string successMsg) GetDeleteMessages(HomeItemType type) => type switch
        {
            HomeItemType.Note => (AppResources.SpecialFolderContextActionMenuDeleteNoteConfirmation,
                                    AppResources.SpecialFolderContextActionMenuDeleteNoteSuccessToast),
            HomeItemType.Card => (AppResources.SpecialFolderContextActionMenuDeleteCardConfirmation,
                                    AppResources.SpecialFolderContextActionMenuDeleteCardSuccessToast),
            HomeItemType.FlashCard => (AppResources.SpecialFolderContextActionMenuDeleteFlashCardConfirmation,
                                        AppResources.SpecialFolderContextActionMenuDeleteFlashcardSuccessToast),
            HomeItemType.FlashCardFolder => (AppResources.SpecialFolderContextActionMenuDeleteFlashcardFolderConfirmation,
                                                AppResources.SpecialFolderContextActionMenuDeleteFlashcardFolderSuccessToast),
            _ => throw new NotSupportedException(),
        };
    }
}
