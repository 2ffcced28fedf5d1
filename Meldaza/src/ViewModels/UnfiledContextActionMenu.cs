/*
 * Builds the menu for items in the Unfiled category, offering move, rename, share as PDF and
 * delete. Move turns on multi-selection with the tapped item already selected. Share builds PDF
 * content according to the item kind and exports it. Delete comes from the special-folder base,
 * which uses the Unfiled category for analytics.
 */
using Meldaza.Models;
using Meldaza.Resx;
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Meldaza.ViewModels
{
    public class UnfiledContextActionMenu : SpecialFolderContextActionMenuBase
    {
        public UnfiledContextActionMenu(MultiSelectionDelegate multiSelectionDelegate, IPopupNavigation popupNavigationService)
            : base(popupNavigationService)
           => this.MultiSelectionDelegate = multiSelectionDelegate;

        public override HomeItemType[] ItemTypes => new HomeItemType[]
        {
            HomeItemType.FlashCard, HomeItemType.Note, HomeItemType.Card
        };

        public override HomeItemType GetItemType(FolderItemViewModel item)
            => item.HomeTypeDef;

        public override string CustomTitle
            => null;

        protected MultiSelectionDelegate MultiSelectionDelegate { get; }

        protected override bool AllowEditFolderColor => false;

        /// <summary>
        /// The base class reads this value to pick the Unfiled tab name when it tracks a delete.
        /// </summary>
        protected override CategoryType SpecialFolderCategory
            => CategoryType.Unfiled;

        public override Task<OptionsPopupItem[]> GetOptions(FolderItemViewModel item)
        {
            var options = new List<OptionsPopupItem>
            {
                new OptionsPopupItem{ Icon = "\uE92F", Title = AppResources.UnfiledContextActionMenuMove, AssociatedAction = () => MoveItem(item) },
                new OptionsPopupItem{ Icon = "\uE91C", Title = AppResources.UnfiledContextActionMenuShareAsPDF, AssociatedActionAsync = () => ShareAsPDF(item) },
                this.GetDeleteOption(item, AppResources.StringDelete)
            };
            // Flashcards get no rename entry. For every other kind, the entry is inserted at index
            // 1, giving Move, Rename, Share as PDF, Delete; a flashcard shows Move, Share as PDF,
            // Delete.
            if (item.HomeTypeDef != HomeItemType.FlashCard)  
            {
                options.Insert(1, this.GetEditOption(item, AppResources.UnfiledContextActionMenuRename));
            }
            return Task.FromResult(options.ToArray());
        }
        /// <summary>
        /// The item is selected before selection is turned on, so multi-selection opens with this
        /// item already picked.
        /// </summary>
        private void MoveItem(FolderItemViewModel item)
        {
            item.IsSelected = true;
            this.MultiSelectionDelegate.IsSelectionActive = true;
        }

        /// <summary>
        /// Each supported kind prepares its content without cancellation and records its own
        /// analytics label before the shared export call.
        /// </summary>
        private async Task ShareAsPDF(FolderItemViewModel item)
        {
            PDFContentDTO pdfContentDTO;
            switch (item.HomeTypeDef)
            {
                // Notes and cards pass an extra true flag that the flashcard call does not take.
                case HomeItemType.Note:
                    pdfContentDTO = await SharingPDFServices.PreparePDFContentForNote(item.HomeItemId, true, CancellationToken.None);
                    AnalyticService.TrackFileItemShare("Notes", true, false);
                    break;
                case HomeItemType.Card:
                    pdfContentDTO = await SharingPDFServices.PreparePDFContentForCard(item.HomeItemId, true, CancellationToken.None);
                    AnalyticService.TrackFileItemShare("Index Cards", true, false);
                    break;
                case HomeItemType.FlashCard:
                    pdfContentDTO = await SharingPDFServices.PreparePDFContentForFlashCard(item.HomeItemId, CancellationToken.None);
                    AnalyticService.TrackFileItemShare("Flashcards", true, false);
                    break;
                // Any other kind returns before export, so nothing is shared or tracked.
                default:
                    return;
            }
            await PDFService.ExportAsync(pdfContentDTO);
        }
    }
}
