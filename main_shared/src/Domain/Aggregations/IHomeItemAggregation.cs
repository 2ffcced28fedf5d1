/*
 * Declares the operations that produce and change HomeItemDTO values for each kind of item: note,
 * card and flash card folders and pages, memos, diary and calendar pages, agendas and shared
 * documents. Root folder, recent item and fixed entry calls are synchronous, while most content
 * calls and all reminder, update, delete and create calls return tasks. Batch calls take a
 * sequence and return a sequence of the same DTO type.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using main_shared.ModelsDTO;
using sync_shared.Domain.Models;

namespace main_shared.Domain.Aggregations
{
    public interface IHomeItemAggregation
    {
        IEnumerable<HomeItemDTO> ListParentNoteFolder();
        IEnumerable<HomeItemDTO> ListParentCardFolder();
        IEnumerable<HomeItemDTO> ListParentFlashCardFolder();

        /// <summary>
        /// Unlike the other parent-folder calls, this one takes an item and returns a task of a
        /// single HomeItemDTO rather than a list.
        /// </summary>
        Task<HomeItemDTO> PageParentDiaryFolder(HomeItemDTO homeItemDTO);
        HomeItemDTO MemoFolderHomeItemDTO();
        HomeItemDTO UnfilledHomeItemDTO();
        HomeItemDTO RemindersHomeItemDTO();
        HomeItemDTO RootDiaryHomeItemDTO();
        HomeItemDTO SharedHomeItemDTO();

        /// <summary>
        /// Overloaded for a sequence or a single item; trash defaults to false in both, and neither
        /// overload returns a task, so both complete before returning.
        /// </summary>
        IEnumerable<HomeItemDTO> AddPagesToListOfFlashCardHomeItem(IEnumerable<HomeItemDTO> listFlashCardHomeItem, bool trash = false);
        HomeItemDTO AddPagesToListOfFlashCardHomeItem(HomeItemDTO flashCardHomeItem, bool trash = false);

        Task<IEnumerable<HomeItemDTO>> UpdateNoteFolderHomeItem(IEnumerable<HomeItemDTO> listNoteHomeItems);
        Task<IEnumerable<HomeItemDTO>> UpdateCardFolderHomeItem(IEnumerable<HomeItemDTO> listCardHomeItems);
        Task<IEnumerable<HomeItemDTO>> UpdateFlashCardFolderHomeItem(IEnumerable<HomeItemDTO> listFlashCardFolderdHomeItems);
        
        Task<IEnumerable<HomeItemDTO>> UpdateNoteHomeItem(IEnumerable<HomeItemDTO> listNoteHomeItems);
        Task<IEnumerable<HomeItemDTO>> UpdateCardHomeItem(IEnumerable<HomeItemDTO> listCardHomeItems);

        Task<IEnumerable<HomeItemDTO>> DeleteNoteHomeItem(IEnumerable<HomeItemDTO> listNoteHomeItems);
        Task<IEnumerable<HomeItemDTO>> DeleteCardHomeItem(IEnumerable<HomeItemDTO> listCardHomeItems);
        Task<IEnumerable<HomeItemDTO>> DeleteFlashCardHomeItem(IEnumerable<HomeItemDTO> listFlashCardHomeItems);
        Task<IEnumerable<HomeItemDTO>> DeleteNoteFolderHomeItem(IEnumerable<HomeItemDTO> listNoteFolderHomeItems);
        Task<IEnumerable<HomeItemDTO>> DeleteCardFolderHomeItem(IEnumerable<HomeItemDTO> listCardFolderHomeItems);

        Task<IEnumerable<HomeItemDTO>> DeleteFlashCardFolderHomeItem(IEnumerable<HomeItemDTO> listFlashCardFolderHomeItems);
        Task<IEnumerable<HomeItemDTO>> DeleteMemoHomeItem(IEnumerable<HomeItemDTO> listMemoHomeItems);

        /// <summary>
        /// The one deletion that takes and returns SharedItemDTO instead of HomeItemDTO.
        /// </summary>
        Task<IEnumerable<SharedItemDTO>> DeleteSharingDocumentHomeItem(IEnumerable<SharedItemDTO> listSharingDocument);

        IEnumerable<HomeItemDTO> ListRecentNoteHomeItems();
        IEnumerable<HomeItemDTO> ListRecentCardHomeItems();

        IEnumerable<HomeItemDTO> ListRecentFlashCardHomeItems();
        IEnumerable<HomeItemDTO> ListRecentMemoHomeItems();
        IEnumerable<HomeItemDTO> ListRecentCalendarPageHomeItems();

        /// <summary>
        /// Reminder listings return tasks and must be awaited, unlike the recent-item listings
        /// above.
        /// </summary>
        Task<IEnumerable<HomeItemDTO>> ListNotePagesWithRemindersHomeItems();
        Task<IEnumerable<HomeItemDTO>> ListCardPagesWithRemindersHomeItems();
        Task<IEnumerable<HomeItemDTO>> ListFlashCardFoldersWithRemindersHomeItems();
        Task<IEnumerable<HomeItemDTO>> ListMemoPagesWithRemindersHomeItems();
        Task<IEnumerable<HomeItemDTO>> ListCalendarPageWithRemindersHomeItems();

        Task<IEnumerable<HomeItemDTO>> NoteFolderContent(HomeItemDTO noteFolderHomeItem);
        Task<IEnumerable<HomeItemDTO>> CardFolderContent(HomeItemDTO cardFolderHomeItem);
        Task<IEnumerable<HomeItemDTO>> FlashCardFolderContent(HomeItemDTO flashCardFolderHomeItem);
        Task<IEnumerable<HomeItemDTO>> FlashCardDeckContent(HomeItemDTO flashCardDeckHomeItem);
        /// <summary>
        /// UnfilledFolderContent and the two diary listings are synchronous, unlike the other
        /// content calls around them.
        /// </summary>
        IEnumerable<HomeItemDTO> UnfilledFolderContent();
        IEnumerable<HomeItemDTO> ListAllDairyMonthFolder(HomeItemDTO homeItemDTO);
        IEnumerable<HomeItemDTO> ListAllDairyPageFolder(HomeItemDTO homeItemDTO);
        IEnumerable<HomeItemDTO> ListAllAgendaFolders();
        /// <summary>
        /// Sub-folder creation takes the parent as a domain model (CardFolder, FlashCardFolder or
        /// NoteFolder) rather than a DTO, so the caller must already hold it; root creation below
        /// needs only the DTO.
        /// </summary>
        Task<HomeItemDTO> CreateSubCardFolder(HomeItemDTO homeItemDTO, CardFolder parentCardFolder);
        Task<HomeItemDTO> CreateSubFlashCardFolder(HomeItemDTO homeItemDTO, FlashCardFolder parentFlashCardFolder);
        Task<HomeItemDTO> CreateSubNotedFolder(HomeItemDTO homeItemDTO, NoteFolder parenNoteFolder);

        Task<HomeItemDTO> CreateRootNoteFolder(HomeItemDTO noteFolderHomeItemDTO);
        Task<HomeItemDTO> CreateRootCardFolder(HomeItemDTO cardFolderHomeItemDTO);
        Task<HomeItemDTO> CreateRootFlashCardFolder(HomeItemDTO flashCardFolderHomeItemDTO);
    }
}
