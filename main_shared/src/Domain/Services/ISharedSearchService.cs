/*
 * Declares document search. A query runs asynchronously under a CancellationToken and returns a
 * CompleteSearchResultDTO. The other members save and list recent queries, rename, delete and init
 * entries in a search cache synchronously, and look up found tag words per page.
 */
using main_shared.ModelsDTO.Search;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace main_shared.Domain.Services
{
    public interface ISharedSearchService
    {

        Task<CompleteSearchResultDTO> SearchDocuments(SearchQueryDTO query, CancellationToken token);

        Task<bool> SaveRecentSearchQuery(SearchQueryDTO search);
        Task<IEnumerable<SearchQueryDTO>> GetRecentSearchQueries();

        void RenameSearchItemInCache(string itemId, string newName);
        void DeleteSearchItemInCache(string itemId);
        bool InitSearchDocuments();

        Task<IEnumerable<FoundTagWordsDTO>> GetFoundTagWordsOfNotePage(string notePageId);
        Task<IEnumerable<FoundTagWordsDTO>> GetFoundTagWordsOfCardPage(string cardPageId);

        /// <summary>
        /// Unlike the note and card versions, this needs the flashcard id as well as the page id.
        /// </summary>
        Task<IEnumerable<FoundTagWordsDTO>> GetFoundTagWordsOfFlashCardPage(string flashCardPageId, string flashCardId);
    }
}
