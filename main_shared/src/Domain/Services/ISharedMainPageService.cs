/*
 * Declares the home screen contract over HomeItemDTO. It covers the list views (all, deleted,
 * recent, unfilled, with reminder), creating an item at the top level or under a parent, moving,
 * retitling, recoloring and deleting items, and counting them per category. Shared-with-me content
 * uses SharedItemDTO instead, with its own list, move and delete members. Batch moves and deletes
 * return a sequence of the same DTO type they take.
 */
using main_shared.ModelsDTO;
using main_shared.ModelsDTO.Attributes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace main_shared.Domain.Services
{
    public interface ISharedMainPageService
    {

        Task<IEnumerable<HomeItemDTO>> ListOfAllHomeItems();

        Task<IEnumerable<HomeItemDTO>> ListOfDeletedHomeItems();

        Task<IEnumerable<HomeItemDTO>> ListOfRecentHomeItems();
        Task<IEnumerable<HomeItemDTO>> ListOfUnfilledHomeItems();
        Task<IEnumerable<HomeItemDTO>> ListOfHomeItemWithReminder();
        Task<IEnumerable<SharedItemDTO>> ListOfHomeItemInSharedWithMe();

        Task<IEnumerable<SharedItemDTO>> DeleteListOfSharedItems(IEnumerable<SharedItemDTO> itemList);

        Task<HomeItemDTO> CreateHomeItem(HomeItemDTO item);
        Task<HomeItemDTO> CreateSubHomeItem(HomeItemDTO item, string parentItemId);

        Task<IEnumerable<HomeItemDTO>> MoveListOfHomeItems(IEnumerable<HomeItemDTO> itemList, string destinationFolderId);
        Task<IEnumerable<SharedItemDTO>> MoveListOfHomeItemsFromShareWithMe(IEnumerable<SharedItemDTO> itemList, string destinationFolderId);

        Task<bool> UpdateHomeItemTitle(HomeItemDTO item, string newtitle);
        /// <summary>
        /// The new color is an Int32?, so null is an accepted value.
        /// </summary>
        Task<bool> UpdateHomeItemFolderColor(HomeItemDTO item, Int32? newcolor);

        Task<IEnumerable<HomeItemDTO>> DeleteListOfHomeItems(IEnumerable<HomeItemDTO> itemList);

        Task<HomeItemDTO> GetHomeItemParentFolder(HomeItemDTO item);


        Task<IEnumerable<HomeItemDTO>> ListOfHomeItemsInFolder(HomeItemDTO homeItem);

        /// <summary>
        /// Gives all per-category counts at once as HomeItemCountDTO entries, while the members
        /// below return one int for a single HomeItemType, for deleted items or for recent items.
        /// </summary>
        Task<IEnumerable<HomeItemCountDTO>> ListOfHomeItemsCountPerCategory();

        Task<int> GetHomeItemCountPerCategory(HomeItemType type);
        Task<int> GetHomeItemCountForDeleted();
        Task<int> GetHomeItemCountForRecent();

        /// <summary>
        /// The HomeItemType is passed together with the id for this lookup.
        /// </summary>
        Task<HomeItemDTO> GetHomeItemById(String id, HomeItemType type);

    }
}
