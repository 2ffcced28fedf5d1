/*
 * Picks the Xamarin.Forms template for each list entry from its view model's HomeTypeDef:
 * folder-like types get FolderTemplate, decks get DeckTemplate, and everything else uses
 * ItemTemplate.
 */
using main_shared.ModelsDTO.Attributes;
using Meldaza.ViewModels;
using Xamarin.Forms;

namespace Meldaza
{
    public class CardOrNoteOrFolderTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Returned as-is, so a template left unset yields null for the items it covers.
        /// </summary>
        public DataTemplate FolderTemplate { get; set; }
        public DataTemplate ItemTemplate { get; set; }
        public DataTemplate DeckTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is FolderItemViewModel vm)
            {
                if (IsFolder(vm.HomeTypeDef))
                    return FolderTemplate;
                else if (vm.HomeTypeDef == HomeItemType.Deck)
                    return DeckTemplate;
            }

            if (item is FolderItemViewModel vm2)
            {
                if (IsFolder(vm2.HomeTypeDef))
                    return FolderTemplate;
                else if (vm2.HomeTypeDef == HomeItemType.Deck)
                    return DeckTemplate;
            }

            // Reached by objects of any other type and by FolderItemViewModel entries that are
            // neither folder-like nor Deck.
            return ItemTemplate;
        }

        /// <summary>
        /// ClassFolder, Folder and Section count as folders and so share one template.
        /// </summary>
        private bool IsFolder(HomeItemType folder)
        {
            return (folder == HomeItemType.ClassFolder
                || folder == HomeItemType.Folder
                || folder == HomeItemType.Section);
        }
    }
}
