/*
 * Finds items whose titles match the query, limited to a creation date range. With keywords, the
 * date-restricted items become results keyed by id, their titles, extended by a linked note event
 * title, are indexed and searched, and the matches come back in the searcher's order with their
 * color annotations. Without keywords, each date-restricted note and card is returned unscored.
 * Only note and card items ever appear in the results.
 */
using DryIoc;
using main_shared.Domains.Aggregations;
using main_shared.ModelsDTO.Attributes;
using main_shared.ModelsDTO.Search;
using search_sharedSearch;
using sync_shared.Domain.Models.Search;
using sync_shared.Domain.Services;
using sync_shared.Services.OpenAPI.v1;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace main_shared.Aggregations
{
	public class SearchTitleAggregation : ISearchTitleAggregation
	{
		private readonly IContainer _containerService = null;

		public SearchTitleAggregation(IContainer containerService)
		{
			_containerService = containerService;
		}

		public async Task<IEnumerable<TitleSearchResultDTO>> SearchDocuments(SearchQueryDTO query, IEnumerable<SearchItem> listsearch, CancellationToken token)
		{
			IEnumerable<TitleSearchResultDTO> listTitleSearch = null;

			if (!string.IsNullOrEmpty(query.Keywords))
			{
				// On base notre calcul de score uniquement sur les keywords
				var listRestrictedSearchItem = _BuiltRestrictedSearchItemByDateRange(query, listsearch);

				var restrictedTitleSearchDictionnary = await _BuiltDictionnaryOfRestrictedSearchItem(listRestrictedSearchItem);

				var sortedListSearchResult = await _SearchInTheTitle(query.Keywords, listRestrictedSearchItem, token);

				listTitleSearch = _BuiltFinalSearchResultList(sortedListSearchResult, restrictedTitleSearchDictionnary);
			}
			else
			{
				// On donne la liste restreinte par date Range sans calcul de score

				var restrctedSearchItem = _BuiltRestrictedSearchItemByDateRange(query, listsearch);

				var dictRestrictedSearchItem = await _BuiltDictionnaryOfRestrictedSearchItem(restrctedSearchItem);
				listTitleSearch = dictRestrictedSearchItem.Values.ToList();
			}

			return listTitleSearch;
		}

		/// <summary>
		/// Filtering needs both bounds, keeps only their calendar days from midnight to 23:59:59 at
		/// offset zero, and compares strictly. The result is lazy, so the keyword path enumerates
		/// it again for the dictionary and for the title index.
		/// </summary>
		private IEnumerable<SearchItem> _BuiltRestrictedSearchItemByDateRange(SearchQueryDTO query, IEnumerable<SearchItem> listsearch)
		{
			var restrctedSearchItem = listsearch;

			if (query.StartDateRange != null)
			{
				if (query.EndDateRange != null)
				{
					var startDateYear = query.StartDateRange.Value.Year;
					var startDateMonth = query.StartDateRange.Value.Month;
					var startDateDay = query.StartDateRange.Value.Day;

					var endDateYear = query.EndDateRange.Value.Year;
					var endDateMonth = query.EndDateRange.Value.Month;
					var endDateDay = query.EndDateRange.Value.Day;

					var startDate = new DateTimeOffset(startDateYear, startDateMonth, startDateDay, 0, 0, 0, TimeSpan.Zero);
					var endDate = new DateTimeOffset(endDateYear, endDateMonth, endDateDay, 23, 59, 59, TimeSpan.Zero);

					restrctedSearchItem = listsearch.Where(p => p.CreationDate > startDate && p.CreationDate < endDate);
				}
			}

			return restrctedSearchItem;
		}

		/// <summary>
		/// Only notes and cards get an entry, and any other type is skipped. A folder that is not
		/// found leaves the parent name as an empty string, and a duplicate item id makes
		/// Dictionary.Add throw.
		/// </summary>
		private async Task<Dictionary<string, TitleSearchResultDTO>> _BuiltDictionnaryOfRestrictedSearchItem(IEnumerable<SearchItem> listRestrictedSearchItem)
		{
			var noteFolderService = this._containerService.Resolve<INoteFolderService>();
			var cardFolderService = this._containerService.Resolve<ICardFolderService>();

			var dictRestrictedSearchItem = new Dictionary<string, TitleSearchResultDTO>();

			foreach (var item in listRestrictedSearchItem)
			{
				var restrictedIndexRes = new TitleSearchResultDTO()
				{
					Id = item.Id,
					Title = item.Title,
					ColorValue = item.ColorValue,
					CreationDate = item.CreationDate,
					PagesCount = item.PagesCount
				};

				string id;

				if (item.Type == TableTypeDef.NOTE)
				{
					id = item.Id;
					var parentFoldername = "";
					if (item.ParentFolderId != null)
					{
						var note = await noteFolderService.GetByIdAsync(item.ParentFolderId);
						if (note != null)
							parentFoldername = note.Title;
					}

					restrictedIndexRes.ParentFolderNames = new List<string>() { parentFoldername };

					restrictedIndexRes.Type = HomeItemType.Note;

					dictRestrictedSearchItem.Add(id, restrictedIndexRes);
				}
				if (item.Type == TableTypeDef.CARD)
				{
					id = item.Id;
					var parentFoldername = "";
					if (item.ParentFolderId != null)
					{
						var card = await cardFolderService.GetByIdAsync(item.ParentFolderId);

						if (card != null)
							parentFoldername = card.Title;
					}

					restrictedIndexRes.ParentFolderNames = new List<string>() { parentFoldername };

					restrictedIndexRes.Type = HomeItemType.Card;
					dictRestrictedSearchItem.Add(id, restrictedIndexRes);
				}
			}
			return dictRestrictedSearchItem;
		}

		/// <summary>
		/// Task.Run unwraps the async lambda, so the awaited value is the sorted results rather
		/// than an inner task. Each restricted item of any type is indexed under its id, and ids
		/// without a dictionary entry are dropped afterwards. Any exception returns null.
		/// </summary>
		private async Task<search_shared.SearchTitle.SortedSearchResults> _SearchInTheTitle(string keywords, IEnumerable<SearchItem> listRestrictedSearchItem, CancellationToken token)
		{
			return await System.Threading.Tasks.Task.Run<search_shared.SearchTitle.SortedSearchResults>(
				async () =>
				{
					try
					{
						var noteEventService = _containerService.Resolve<INoteEventService>();
						var titleSearch = new TitleSearcher();

						foreach (var item in listRestrictedSearchItem)
						{
							var baseString = item.Title;

							// Appending the linked note event title lets a query match either the
							// item title or that event title.
							if (!string.IsNullOrEmpty(item.NoteEventId))
							{
								var note = await noteEventService.GetByIdAsync(item.NoteEventId);

								if (!string.IsNullOrEmpty(note?.Title))
								{
									baseString = baseString + " " + note?.Title;
								}
							}
							titleSearch.Add(item.Id, baseString);
						}

						return titleSearch.SearchNotesByTitle(keywords);
					}
					catch (Exception)
					{
						return null;
					}
				},
				token
			);
		}

		/// <summary>
		/// Keeps the searcher's order and sets its color annotations on the matching result object
		/// in place. Hits whose id has no restricted result are skipped.
		/// </summary>
		private IEnumerable<TitleSearchResultDTO> _BuiltFinalSearchResultList(search_shared.SearchTitle.SortedSearchResults sortedSearch, Dictionary<string, TitleSearchResultDTO> dictRestrictedIndexSearch)
		{
			var listFullFinalIndexSearchIndex = new List<TitleSearchResultDTO>();

			foreach (search_shared.SearchTitle.SearchResult item in sortedSearch)
			{
				TitleSearchResultDTO itemToModifie = null;
				if (dictRestrictedIndexSearch.TryGetValue(item._objectID, out itemToModifie))
				{
					itemToModifie.ColorAnnotations = item._annotations;
					listFullFinalIndexSearchIndex.Add(itemToModifie);
				}
			}
			return listFullFinalIndexSearchIndex;
		}
	}
}
