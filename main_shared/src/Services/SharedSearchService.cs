/*
 * Keeps a process-wide cache of searchable items from notes, cards and flashcards, and runs
 * searches over that cache. InitSearchDocuments must fill the cache first; until then
 * SearchDocuments returns an empty result. The rename and delete helpers patch the cache in place
 * so it follows edits without a full reload. SearchDocuments tries the index search first and
 * falls back to the title search only when the index search yields nothing. The last result is
 * kept in a static field, and the GetFoundTagWords methods return highlight data only while that
 * result came from the index search, reading the per-page matches the index aggregation holds.
 * Recent queries are read from and written to the search query service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using main_shared.Domain.Services;
using main_shared.Domains.Aggregations;
using main_shared.ModelsDTO.Search;
using sync_shared.Domain.Models.Base;
using sync_shared.Domain.Repositories;
using sync_shared.Domain.Services;
using DryIoc;
using sync_shared.Domain.Models.Search;
using sync_shared.Services;
using main_shared.Aggregations;

namespace main_shared.Services
{

    /// <summary>
    /// Service for searching flashcards, cards and notes and create search index
    /// </summary>
    public class SharedSearchService : ISharedSearchService
    {
        private readonly IContainer _containerService;
        private readonly ISearchQueryService _searchQueryService;
        private readonly ISearchTitleAggregation _searchTitleAggregation;
        private readonly ISearchIndexAggregation _searchIndexAggregation;


        /// <summary>
        /// Static, so every instance shares it; each constructor call and each SearchDocuments call
        /// resets it. A non-null listIndexSearchResult on it marks that the last search was
        /// answered by the index search.
        /// </summary>
        private static CompleteSearchResultDTO _completeSearchResultDTO;
        /// <summary>
        /// Static cache of all searchable items that both searches read from; it is null until
        /// InitSearchDocuments first runs.
        /// </summary>
        private static List<SearchItem> _listOfSearchDocument;


        public SharedSearchService(IContainer containerService)
        {          
            _containerService = containerService;         
            _searchQueryService = _containerService.Resolve<ISearchQueryService>();
            _searchTitleAggregation = new SearchTitleAggregation(_containerService);
            _searchIndexAggregation = new SearchIndexAggregation(_containerService);
            // Resetting here means a newly created service never reports highlights from a search
            // run by an earlier instance.
            _completeSearchResultDTO = new CompleteSearchResultDTO();
        }

        /// <summary>
        /// Converts one full-text match into its DTO. Score and name are copied, the colour is cast
        /// by numeric value to ColorResultType, and each tag's two corner points become a
        /// HightlightDTO in the same order. A null input yields null.
        /// </summary>
        private FoundTagWordsDTO _Mapper(search_shared.SearchFullText.FoundTagWords item)
        {
            if (item is null) return null;
            var new_item = new FoundTagWordsDTO()
            {
                Score = item.Score,
                Name = item.Name,
                Color = (ModelsDTO.Attributes.ColorResultType)item.Color,
                Tags = new List<HightlightDTO>()
            };
            foreach (var tag in item.Tags)
            {
                HightlightDTO der = new HightlightDTO
                {
                    TopLeft = new PointH(tag.TopLeft.X, tag.TopLeft.Y),
                    BottomRight = new PointH(tag.BottomRight.X, tag.BottomRight.Y),
                };
                new_item.Tags.Add(der);
            }
            return new_item;
        }

        public bool InitSearchDocuments()
        {
            try
            {
                if (_listOfSearchDocument != null)
                {
                    // Clearing the old list also empties it for any code still holding that
                    // reference, before a fresh list replaces it.
                    _listOfSearchDocument.Clear();
                }
                _listOfSearchDocument = new List<SearchItem>();

                // Items are appended in the order notes, cards, flashcards; a service that returns
                // null contributes nothing.
                var listnote = _containerService.Resolve<INoteService>().ListAllForSearch();
                if (listnote != null)
                {
                    _listOfSearchDocument.AddRange(listnote);
                }
                var listcard = _containerService.Resolve<ICardService>().ListAllForSearch();
                if (listcard != null)
                {
                    _listOfSearchDocument.AddRange(listcard);
                }
                var listflashcard = _containerService.Resolve<IFlashCardService>().ListAllForSearch();
                if (listflashcard != null)
                {
                    _listOfSearchDocument.AddRange(listflashcard);
                }

                // True only when at least one item was loaded; an exception during loading returns
                // false.
                return _listOfSearchDocument.Count > 0;
            }
            catch (Exception e)
            {
            }
            return false;
        }
        /// <summary>
        /// Only the first cached item with a matching id is renamed, and it is changed in place
        /// without reloading the cache. Before InitSearchDocuments has run the cache is null; the
        /// resulting exception is swallowed, so the call does nothing.
        /// </summary>
        public void RenameSearchItemInCache(string itemId, string newName)
        {
            try
            {
                if (_listOfSearchDocument.Count > 0)
                {
                    var docfound = _listOfSearchDocument.FirstOrDefault(p => p.Id == itemId);
                    if (docfound != null)
                    {
                        docfound.Title = newName;
                    }
                }

            }
            catch (Exception e)
            {
            }
        }
        /// <summary>
        /// Removes only the first cached item whose id matches, and an unknown id leaves the cache
        /// unchanged. As with renaming, a null cache makes the call do nothing.
        /// </summary>
        public void DeleteSearchItemInCache(string itemId)
        {
            try
            {
                if (_listOfSearchDocument.Count > 0)
                {
                    var docfound = _listOfSearchDocument.FirstOrDefault(p => p.Id == itemId);
                    if (docfound != null)
                    {
                        _listOfSearchDocument.Remove(docfound);
                    }
                }

            }
            catch (Exception e)
            {
            }
        }


        /// <summary>
        /// The flashcard id is used directly as the search item key and flashCardPageId as the page
        /// key; the card and note variants instead load the page to find its parent. Returns null
        /// when no index result is current, the flashcard has no matches, or the page has no entry.
        /// </summary>
        public async Task<IEnumerable<FoundTagWordsDTO>> GetFoundTagWordsOfFlashCardPage(string flashCardPageId, string flashCardId)
        {
            try
            {
                if (flashCardPageId != null)
                {
                    var SearchItemFound = flashCardId;
                    // TagsWordsBySearchItem is a two-level lookup: search item id first, then page
                    // id, giving the list of matches on that page.
                    if (_completeSearchResultDTO.listIndexSearchResult != null  && _searchIndexAggregation.TagsWordsBySearchItem.TryGetValue(SearchItemFound, out var foundwords))
                    {
                        foundwords.TryGetValue(flashCardPageId, out var foundPage);
                        List<FoundTagWordsDTO> listdto = new List<FoundTagWordsDTO>();
                        if (foundPage != null)
                        {
                            foreach (var item in foundPage)
                            {
                                listdto.Add(_Mapper(item));
                            }
                            return await Task.FromResult(listdto);
                        }
                    }
                }
            }
            catch (Exception e)
            {
            }

            return null;
        }
        /// <summary>
        /// Loads the card page to learn its CardId, then reads the matches for that card and that
        /// page from the index aggregation.
        /// </summary>
        public async Task<IEnumerable<FoundTagWordsDTO>> GetFoundTagWordsOfCardPage(string cardPageId)
        {
            try
            {
                var cardPage = await _containerService.Resolve<ICardPageService>().GetByIdAsync(cardPageId);
                if (cardPage != null)
                {
                    var SearchItemFound = cardPage.CardId;
                    if (_completeSearchResultDTO.listIndexSearchResult != null && _searchIndexAggregation.TagsWordsBySearchItem.TryGetValue(SearchItemFound, out var foundwords))
                    {
                        foundwords.TryGetValue(cardPage.Id, out var foundPage);
                        List<FoundTagWordsDTO> listdto = new List<FoundTagWordsDTO>();

                        foreach (var item in foundPage)
                        {
                            listdto.Add(_Mapper(item));
                        }
                        return listdto;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return null;
        }
        /// <summary>
        /// Does the same lookup as the card variant, keyed by the page's NoteId. A note that has
        /// matches but none on this page yields an empty list.
        /// </summary>
        public async Task<IEnumerable<FoundTagWordsDTO>> GetFoundTagWordsOfNotePage(string notePageId)
        {
            try
            {
                var notePage = await _containerService.Resolve<INotePageService>().GetByIdAsync(notePageId);
                if (notePage != null)
                {
                    var SearchItemFound = notePage.NoteId;
                    if (_completeSearchResultDTO.listIndexSearchResult != null && _searchIndexAggregation.TagsWordsBySearchItem.TryGetValue(SearchItemFound, out var foundwords))
                    {
                        foundwords.TryGetValue(notePage.Id, out var foundPage);
                        List<FoundTagWordsDTO> listdto = new List<FoundTagWordsDTO>();
                        if (foundPage != null)
                        {
                            foreach (var item in foundPage)
                            {
                                listdto.Add(_Mapper(item));
                            }
                        }
                        return listdto;
                    }
                }
            }
            catch (Exception e)
            {
            }
            return null;
        }  
        
        /// <summary>
        /// Each call replaces the static result before searching, so a search that finds nothing
        /// also clears the state the GetFoundTagWords methods rely on. An empty or uninitialised
        /// cache returns an empty result at once.
        /// </summary>
        public async Task<CompleteSearchResultDTO> SearchDocuments(SearchQueryDTO query, CancellationToken token)
        {
            try
            {
                _completeSearchResultDTO = new CompleteSearchResultDTO();
                if (_listOfSearchDocument is null)
                    return _completeSearchResultDTO;
                if (_listOfSearchDocument.Count == 0)
                    return _completeSearchResultDTO;

                // index search
                var listSearchIndexResult = await _searchIndexAggregation.SearchDocuments(query, _listOfSearchDocument, token);
                // A non-empty index result wins and the title search is skipped; the returned DTO
                // then carries only listIndexSearchResult.
                if (listSearchIndexResult != null)
                {
                    if (listSearchIndexResult.Count() > 0)
                    {
                        _completeSearchResultDTO = new CompleteSearchResultDTO()
                        {
                            listIndexSearchResult = listSearchIndexResult
                        };
                        return _completeSearchResultDTO;
                    }
                }

                // Checked between the two searches, so a cancelled query never starts the title
                // search.
                if (token.IsCancellationRequested)
                    return _completeSearchResultDTO;

                var listSearchTitleResult = await _searchTitleAggregation.SearchDocuments(query, _listOfSearchDocument, token);
                if (listSearchTitleResult != null)
                {
                    if (listSearchTitleResult.Count() > 0)
                    {
                        // Title results are stored without listIndexSearchResult, so after a
                        // title-only match the GetFoundTagWords methods return null.
                        _completeSearchResultDTO = new CompleteSearchResultDTO()
                        {
                            listTitleSearchResult = listSearchTitleResult
                        };
                        return _completeSearchResultDTO;
                    }
                }

                return _completeSearchResultDTO;
            }
            catch (Exception e)
            {
            }
            // On any exception a fresh empty result is returned, but the static field keeps
            // whatever was assigned to it before the failure.
            return new CompleteSearchResultDTO();
        }        

        /// <summary>
        /// Maps the stored queries returned by ListOrderedByCreationDate(0, 10, false) to DTOs that
        /// carry only keywords and date range. A null list from the service yields null.
        /// </summary>
        public async Task<IEnumerable<SearchQueryDTO>> GetRecentSearchQueries()
        {
            try
            {
                var result_list = _searchQueryService.ListOrderedByCreationDate(0, 10, false);
                if (result_list == null)
                {
                    return null;
                }
                var con = new List<SearchQueryDTO>();

                foreach (var item in result_list)
                {
                    SearchQueryDTO trans = new SearchQueryDTO()
                    {
                        Keywords = item.Keywords,
                        StartDateRange = item.StartDateRange,
                        EndDateRange = item.EndDateRange
                    };
                    con.Add(trans);
                }
                return await Task.FromResult(con);
            }
            catch (Exception e)
            {

            }
            return null;
        }

        public async Task<bool> SaveRecentSearchQuery(SearchQueryDTO search)
        {
            try
            {
                // Every query returned for these arguments is removed, with each removal awaited,
                // before the new query is added.
                var result_list = _searchQueryService.ListOrderedByCreationDate(1, 10, false);
                if (result_list != null)
                {
                    foreach (var item in result_list)
                    {                      
                        await _searchQueryService.RemoveAsync(item.SearchQueryId);
                    }
                }

                // A new GUID string identifies each saved query.
                var myNewSearch = new SearchQuery
                {
                    SearchQueryId = Guid.NewGuid().ToString(),
                    Keywords = search.Keywords,
                    StartDateRange = search.StartDateRange,
                    EndDateRange = search.EndDateRange
                };
                return _searchQueryService.AddAsync(myNewSearch) != null;
            }
            catch (Exception e)
            {

            }
            return false;
        }
    }
}
