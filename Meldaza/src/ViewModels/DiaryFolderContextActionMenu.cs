/*
 * Acts as the long-press menu handler for diary directory tiles. It reports each item's stored
 * type and disables folder colour editing. GetOptions returns no option array.
 * BrowseCardOrNoteFolderContent handles a non-empty folder by showing a card-or-note browsing
 * popup and opening the chosen entry in CardOrNoteDetailViewModel. For an empty folder it shows an
 * error toast instead. The navigation service is kept for that navigation.
 */
using System.Threading.Tasks;
using main_shared.ModelsDTO.Attributes;
using Prism.Navigation;
using Rg.Plugins.Popup.Contracts;
using Meldaza.Models;
using Meldaza.Resx;

namespace Meldaza.ViewModels
{
    public class DiaryFolderContextActionMenu : FolderContextActionMenuBase
    {
        public DiaryFolderContextActionMenu(IPopupNavigation popupNavigation, INavigationService navigationService) : base(popupNavigation)
        {
            NavigationService = navigationService;
        }

        protected override bool AllowEditFolderColor { get; } = false;

        protected INavigationService NavigationService { get; }

        public override HomeItemType[] ItemTypes { get; } =
        {
            HomeItemType.DirectoryDiary
        };

        public override HomeItemType GetItemType(FolderItemViewModel item)
        {
            return item.HomeTypeDef;
        }

        public override string CustomTitle => null;

        public override Task<OptionsPopupItem[]> GetOptions(FolderItemViewModel item)
        {
            return Task.FromResult<OptionsPopupItem[]>(null);
        }

        private async Task BrowseCardOrNoteFolderContent(FolderItemViewModel item)
        {
            // Any count of zero or below takes the error-toast branch, and no popup opens.
            if (item.Count > 0)
            {
                // The card-or-note service is chosen from the item's type, so the popup browses
                // with the service that matches that type.
                var cardOrNote =
                    await CardOrNoteBrowsingPopupPage.Show(item.GetDto(), PopupNavigationService,
                        GetCardOrNoteServiceFor(item.HomeTypeDef));

                // A null result means the popup closed without a choice, and nothing navigates.
                if (cardOrNote != null)
                {
                    var parameters = new NavigationParameters
                    {
                        { "CardOrNote", cardOrNote },
                        { "IsNoteWorkflow", item.HomeTypeDef == HomeItemType.NotesView }
                    };

                    await NavigationService.NavigateAsync(nameof(CardOrNoteDetailViewModel), parameters);
                }
            }
            else
            {
                await DialogServices.ShowErrorToast(AppResources.NotesAndCardsFolderContextActionMenuRevisionStatusErrorEmptyFolder);
            }
        }
    }
}
