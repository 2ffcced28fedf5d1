using System.Threading.Tasks;
using main_shared.ModelsDTO.Attributes;
using Rg.Plugins.Popup.Contracts;
using Meldaza.Models;
using Meldaza.Resx;

namespace Meldaza.ViewModels
{
    /// <summary>
    /// Context menu for flashcard folders shown in short form; whether the folder is a subfolder
    /// decides the options offered and whether its color can be edited.
    /// </summary>
    public class FlashCardFolderShortContextActionMenu : FolderContextActionMenuBase
    {
        private bool _isSubFolder;
        public FlashCardFolderShortContextActionMenu(IPopupNavigation popupNavigation, bool isSubFolder)
			: base(popupNavigation)
        {
            _isSubFolder = isSubFolder;
        }
        //Here is the list of folder item that this menu manages
        public override HomeItemType[] ItemTypes => new[]
        {
            HomeItemType.Folder, HomeItemType.FlashCardFolder
        };
        //Given one of the item types above, returns the mapping bewteen HomeItemType and FolderItemType i.e. Flashcard or Lesson
        public override HomeItemType GetItemType(FolderItemViewModel item)
        {
            return item.HomeTypeDef;
        }
        //Title of the popup
        // We can override the base action
        public override string CustomTitle => null;
        //Defined whether to edit the color of the folder
        protected override bool AllowEditFolderColor => _isSubFolder;
        //Context actions. The delete can be overriden through the DeleteItemAsync method and the edit through the EditItemAsync method. REmember to call the OnDeletePostAction or the OnEditPostAction of the base class at some point of the overriden code.
        public override Task<OptionsPopupItem[]> GetOptions(FolderItemViewModel item)
        {
	        // Only subfolders get the Move option; a top-level folder is offered Edit and Delete
	        // alone.
	        if (_isSubFolder)
	        {
		        return Task.FromResult(new[] {GetEditOption(item, null), GetMoveOption(item, null), GetDeleteOption(item, null)});
            }
	        else
	        {
		        return Task.FromResult(new[] { GetEditOption(item, null), GetDeleteOption(item, null) }); 
	        }
        }
        //We override the texts to accomodate for the flashcard subfolders delete and delete successfull.
        protected override string GetDeleteConfirmationMessage(FolderItemViewModel item)
            => item.HomeTypeDef == HomeItemType.StudyAgendaFolder || item.HomeTypeDef == HomeItemType.StudyAgenda
                ? AppResources.FlashCardFolderShortContextActionMenuAgendasPageDeleteItemMessage
                : AppResources.FlashCardFolderShortContextActionMenuDeleteConfirmationMessage;
        
        /// <summary>
        /// Uses the same type test as the confirmation message, so the success text always matches
        /// the confirmation that was shown.
        /// </summary>
        protected override string
            GetDeleteSucceedMessage(FolderItemViewModel item) =>
            item.HomeTypeDef == HomeItemType.StudyAgendaFolder || item.HomeTypeDef == HomeItemType.StudyAgenda
                ? AppResources.FlashCardFolderShortContextActionMenuAgendasPageDeleteItemSuccessfullyMessage
                : AppResources.FlashCardFolderShortContextActionMenuDeleteSucceeded;
    }
}
