/*
 * Declares card operations: lookups by card, page or folder id, page listings, and changes to a
 * card's pages (adding an image, copying, moving, deleting, reordering), plus moving, updating,
 * renaming and deleting whole cards given as HomeItemDTOs. Every member is asynchronous.
 */
using main_shared.ModelsDTO;
using sync_shared.Services.OpenAPI.v1;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace main_shared.Domain.Services
{
    public interface ISharedCardsService
    {
        Task<CardDTO> GetByIdAsync(string cardId);

        Task<CardDTO> GetCardForPageByIdAsync(string cardpageId);

        Task<CardFolderDTO> GetFolderByIdAsync(string folderId);

        Task<bool> IsCardScoringInUse();

        Task<bool> IsOneOrMoreCardsActive();

        Task<IEnumerable<CardPageDTO>> ListOfCardPagesForCardAsync(string cardId);
        Task<IEnumerable<CardBrowsingDTO>> ListOfCardBrowsingAsync(string folderId);
        Task<IEnumerable<CardBrowsingDTO>> ListOfCardPreviewAsync(string folderId);

        Task<IEnumerable<CardPageDTO>> ListOfReOrderedCardPagesAsync(IEnumerable<CardPageDTO> listCardPage);

        /// <summary>
        /// landscape defaults to false; this and the other page-changing calls return a sequence of
        /// CardPageDTO.
        /// </summary>
        Task<IEnumerable<CardPageDTO>> AddImageToCard(string pathToImage, string cardId, bool landscape = false);
        Task<IEnumerable<CardPageDTO>> CopyPagesToCard(IEnumerable<CardPageDTO> pages, string cardId);
        Task<IEnumerable<CardPageDTO>> MovePagesToCard(IEnumerable<CardPageDTO> pages, string cardId);
        Task<IEnumerable<CardPageDTO>> DeletePagesFromCard(IEnumerable<CardPageDTO> pages, string cardId);
        /// <summary>
        /// MoveCards takes the target folder as cardFolderId, while the page calls above take the
        /// target card as cardId.
        /// </summary>
        Task<IEnumerable<HomeItemDTO>> MoveCards(IEnumerable<HomeItemDTO> listItem, string cardFolderId);
        Task<IEnumerable<HomeItemDTO>> UpdateCards(IEnumerable<HomeItemDTO> listItem);
        Task<bool> UpdateCardTitle(HomeItemDTO item, string title);

        Task<IEnumerable<HomeItemDTO>> DeleteCards(IEnumerable<HomeItemDTO> listItem);

    }

}
