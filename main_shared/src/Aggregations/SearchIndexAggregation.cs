/*
 * Runs a full-text search over a user's stored corpus and turns page-level hits into one scored
 * result per note, card or flash card. SearchDocuments clears the shared tag-word map, loads and
 * searches the index on a worker thread, cleans the query into keywords, narrows the caller's
 * items by creation date, and builds one result object per surviving item. Each page hit is mapped
 * to its owning item through the page services. The first hit for an item creates its keyword
 * table and tag entry, and later hits only raise scores and adjust its color. A final pass
 * averages keyword scores, drops items missing any keyword and sorts by score, while
 * TagsWordsBySearchItem keeps the tag words of the last call until the next call clears them.
 */
using DryIoc;
using http_shared.Domain.Services;
using main_shared.Domains.Aggregations;
using main_shared.ModelsDTO.Attributes;
using main_shared.ModelsDTO.Search;
using search_shared.SearchFullText;
using sync_shared.Domain.Models;
using sync_shared.Domain.Models.Search;
using sync_shared.Domain.Services;
using sync_shared.Services.OpenAPI.v1;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace main_shared.Aggregations
{
	public class SearchIndexAggregation : ISearchIndexAggregation
	{
		private readonly IContainer _containerService = null;
		private readonly IFileAggregation _fileAggregation = null;
		/// <summary>
		/// Keyed by owning item id, then by page hit id, to the tag words of that hit. It also
		/// marks which items already have a result in the current search, so it must be cleared
		/// before each search.
		/// </summary>
		private Dictionary<string, Dictionary<string, List<FoundTagWords>>> _tagsWordsBySearchItemId;
		public Dictionary<string, Dictionary<string, List<FoundTagWords>>> TagsWordsBySearchItem { get { return _tagsWordsBySearchItemId; } }

		public SearchIndexAggregation(IContainer containerService)
		{
			_containerService = containerService;
			_fileAggregation = new FileAggregation();
			_tagsWordsBySearchItemId = new Dictionary<string, Dictionary<string, List<FoundTagWords>>>();
		}

		public async Task<IEnumerable<IndexSearchResultDTO>> SearchDocuments(SearchQueryDTO query, IEnumerable<SearchItem> listsearch, CancellationToken token)
		{
			// Cleared before the early returns, so a search with no keywords or no corpus leaves
			// no tag words from the previous call.
			_tagsWordsBySearchItemId.Clear();
			if (string.IsNullOrEmpty(query.Keywords))
				return null;

			// The account is resolved per call, and its UserID picks the corpus file both for the
			// existence check and for the read.
			var httpService = _containerService.Resolve<IHttpClientAccount>();

			if (!_fileAggregation.IsCorpusExistsInCorpus(httpService.UserID))
				return null;

			var listSearchResult = await _SearchInTheCorpus(query.Keywords, httpService.UserID, token);

			// Null means the index could not be read or searched, and an empty sequence means no
			// hit; both give a null result rather than an empty list.
			if (listSearchResult == null)
				return null;

			if (listSearchResult.Count() == 0)
				return null;


			// Stocker les mots cles a rechercher dans la liste pour aller retrouver les IndexSearchResult pour recalculer le nouveau IndexSearchResult corespondant avec les scores
			var keywordToSearch = _FilterKeywords(query.Keywords);

			var restrctedSearchItem = _BuiltRestrictedSearchItemByDateRange(query, listsearch);

			// Only items inside the date range get an entry, so hits on other items are dropped
			// later when their id is not found here.
			var restrictedIndexSearchDictionnary = await _BuiltDictionnaryOfRestrictedSearchItem(restrctedSearchItem);

			var listFinal = await _BuiltFinalSearchResultList(keywordToSearch, listSearchResult, restrictedIndexSearchDictionnary);

			return CalculateFinalOrderedScore(listFinal);
		}

		/// <summary>
		/// Builds one result per item, keyed by item id, with the parent folder title fetched
		/// through the folder service that matches the item type. A duplicate item id makes
		/// Dictionary.Add throw, and an item of none of the three types is left out. A folder that
		/// is not found gives a null name in the list, while an item without a parent folder gets
		/// an empty string.
		/// </summary>
		private async Task<Dictionary<string, IndexSearchResultDTO>> _BuiltDictionnaryOfRestrictedSearchItem(IEnumerable<SearchItem> listRestrictedSearchItem)
		{
			var noteFolderService = _containerService.Resolve<INoteFolderService>();
			var cardFolderService = _containerService.Resolve<ICardFolderService>();
			var flashCardFolderService = _containerService.Resolve<IFlashCardFolderService>();

			var dictRestrictedSearchItem = new Dictionary<string, IndexSearchResultDTO>();

			foreach (var item in listRestrictedSearchItem)
			{
				var restrictedIndexRes = new IndexSearchResultDTO()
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

						parentFoldername = note?.Title;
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

						parentFoldername = card?.Title;
					}

					restrictedIndexRes.ParentFolderNames = new List<string>() { parentFoldername };


					restrictedIndexRes.Type = HomeItemType.Card;
					dictRestrictedSearchItem.Add(id, restrictedIndexRes);
				}
				if (item.Type == TableTypeDef.FLASH_CARD)
				{
					id = item.Id;
					var parentFoldername = "";
					if (item.ParentFolderId != null)
					{
						var card = await flashCardFolderService.GetByIdAsync(item.ParentFolderId);

						parentFoldername = card?.Title;
					}
					item.Title = "Flashcard";
					restrictedIndexRes.ParentFolderNames = new List<string>() { parentFoldername };


					restrictedIndexRes.Type = HomeItemType.FlashCard;
					dictRestrictedSearchItem.Add(id, restrictedIndexRes);
				}
			}
			return dictRestrictedSearchItem;
		}

		/// <summary>
		/// The corpus file is copied whole into memory, loaded as an index and searched with a
		/// threshold of 0.8 on a worker thread. Any exception, including a missing file, is
		/// swallowed and returns null. The token only keeps the task from starting; once it runs,
		/// the read and search are not interrupted.
		/// </summary>
		private async Task<IEnumerable<SearchResult>> _SearchInTheCorpus(string keywords, string userid, CancellationToken token)
		{
			return await System.Threading.Tasks.Task.Run<IList<SearchResult>>(
																				() =>
																				{
																					try
																					{
																						var fullTextPath = _fileAggregation.GetCorpusFullPathInContact(userid);

																						var memoryStream = new MemoryStream();
																						using (FileStream fileStream = System.IO.File.OpenRead(fullTextPath))
																						{
																							fileStream.CopyTo(memoryStream);
																						}

																						var searchTextIndex = new FullTextSearchEngine();

																						// CopyTo leaves the position at the end, so without
																						// this seek the index would be loaded from an empty
																						// tail.
																						memoryStream.Seek(0, SeekOrigin.Begin);

																						searchTextIndex.LoadIndex(memoryStream);

																						memoryStream.Dispose();
																						return searchTextIndex.Search(keywords, 0.8f);
																					}
																					catch (Exception)
																					{
																						return null;
																					}
																				}
																				,token
																			 );
		}

		/// <summary>
		/// Strips diacritics, punctuation, symbols and digits, collapses repeated blanks,
		/// lowercases and splits on spaces, keeping only words longer than two characters. For
		/// example the cleaned text "de la recherche" yields only "recherche". These words become
		/// the keys of every result's keyword table.
		/// </summary>
		private IList<string> _FilterKeywords(string keywords)
		{
			return StringConverter.RemoveDuplicateBlank(StringConverter.RemovePonctuationSymbolDigit(StringConverter.RemoveDiacritics(keywords))).Trim().ToLower().Split(' ').Where(x => x.Length > 2).ToList();
		}

		/// <summary>
		/// Filters only when both bounds are set; otherwise the caller's sequence is returned
		/// unchanged. Only the calendar day of each bound is kept, so the start becomes midnight
		/// and the end 23:59:59 of its day, both at offset zero. The comparisons are strict, so an
		/// item created exactly at either bound is excluded, and the filter is lazy, running again
		/// each time it is enumerated.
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
		/// Handles the first hit for an item. If the item is in the date-restricted set, its color
		/// is taken from the hit, a fresh table with one entry per query keyword replaces any
		/// earlier one, the hit's keyword scores fill it, and the hit's tag words start a new entry
		/// in the shared map. An item outside the set returns null and records nothing.
		/// </summary>
		private IndexSearchResultDTO _AddIndexSearchAndBuiltKeywordsDictionnary(SearchResult item, string searchItemId, IList<string> keywordToSearch, Dictionary<string, IndexSearchResultDTO> dictRestrictedIndexSearch)
		{
			IndexSearchResultDTO itemToModifie = null;
			if (dictRestrictedIndexSearch.TryGetValue(searchItemId, out itemToModifie))
			{
				itemToModifie.ColorResult = (ColorResultType)item.Color;
				var newDictkeywordResult = new Dictionary<string, ParamsKeyWordResultDTO>();
				foreach (var keyword in keywordToSearch)
				{
					// A keyword that appears twice in the query, for example "cafe cafe", is kept once.
					newDictkeywordResult[keyword] = new ParamsKeyWordResultDTO();
				}
				itemToModifie.KeyWordsResult = newDictkeywordResult;

				foreach (var itemKeyWord in item.KeyWords)
				{
					itemToModifie.KeyWordsResult.TryGetValue(itemKeyWord.Name, out var paramsToModify);
					paramsToModify.Color = (ColorResultType)itemKeyWord.Color;
					paramsToModify.Score = itemKeyWord.Score;
				}

				var dictTag = new Dictionary<string, List<FoundTagWords>>();

				dictTag.Add(item.ID, item.TagWords);

				_tagsWordsBySearchItemId.Add(searchItemId, dictTag);
			}
			return itemToModifie;
		}

		/// <summary>
		/// Merges a later hit into an item already in the final set: each keyword keeps its highest
		/// score seen, together with the color of that hit. The item color is lowered when hits
		/// disagree: GREEN then a RED hit becomes the enum's zero value, GREEN then BLUE becomes
		/// BLUE, and RED then BLUE becomes the zero value. The hit's tag words are added under its
		/// own hit id.
		/// </summary>
		private IndexSearchResultDTO _UpdateIndexSearchAndKeywordsDictionnary(SearchResult item, string searchItemId, Dictionary<string, IndexSearchResultDTO> dictFinalIndexSearchIndexWithScore)
		{
			IndexSearchResultDTO itemToModifie = null;
			if (dictFinalIndexSearchIndexWithScore.TryGetValue(searchItemId, out itemToModifie))
			{
				foreach (var itemKeyWord in item.KeyWords)
				{
					if (itemToModifie.KeyWordsResult.TryGetValue(itemKeyWord.Name, out var paramsToModify) && itemKeyWord.Score > paramsToModify.Score)
					{
						paramsToModify.Score = itemKeyWord.Score;
						paramsToModify.Color = (ColorResultType)itemKeyWord.Color;
					}

					// These color checks sit inside the keyword loop, so a hit with no keywords
					// leaves the item color unchanged.
					if (itemToModifie.ColorResult == ColorResultType.GREEN && item.Color == search_shared.SearchFullText.Color.RED)
						itemToModifie.ColorResult = (ColorResultType)0;

					if (itemToModifie.ColorResult == ColorResultType.GREEN && item.Color == search_shared.SearchFullText.Color.BLUE)
						itemToModifie.ColorResult = ColorResultType.BLUE;

					if (itemToModifie.ColorResult == ColorResultType.RED && item.Color == search_shared.SearchFullText.Color.BLUE)
						itemToModifie.ColorResult = (ColorResultType)0;
				}

				var dictTag = new Dictionary<string, List<FoundTagWords>>();

				if (_tagsWordsBySearchItemId.TryGetValue(searchItemId, out dictTag))
				{
					dictTag.Add(item.ID, item.TagWords);
				}

			}
			return itemToModifie;
		}

		/// <summary>
		/// Maps each page hit to its owning note, card or flash card through the page service for
		/// its document type, and skips hits whose page is not found. Whether the item is already
		/// in the tag map decides between creating its result and merging into it, so hits are
		/// combined per item in arrival order. The returned list holds only items from the
		/// restricted set.
		/// </summary>
		private async Task<IEnumerable<IndexSearchResultDTO>> _BuiltFinalSearchResultList(IList<string> keywordToSearch, IEnumerable<SearchResult> listSearchResult, Dictionary<string, IndexSearchResultDTO> dictRestrictedIndexSearch)
		{
			var dictFinalIndexSearchIndexWithScore = new Dictionary<string, IndexSearchResultDTO>();

			var notePageService = _containerService.Resolve<INotePageService>();
			var cardPageService = _containerService.Resolve<ICardPageService>();
			var flashCardPageService = _containerService.Resolve<IFlashCardPageService>();

			foreach (var item in listSearchResult)
			{
				string searchItemId = null;

				if (item.DocumentType == search_shared.SearchFullText.DocumentsType.NOTE)
				{
					var notepage = await notePageService.GetByIdAsync(item.ID);
					if (notepage != null)
						searchItemId = notepage.NoteId;
				}

				if (item.DocumentType == search_shared.SearchFullText.DocumentsType.CARD)
				{
					var cardPage = await cardPageService.GetByIdAsync(item.ID);
					if (cardPage != null)
						searchItemId = cardPage.CardId;
				}

				if (item.DocumentType == search_shared.SearchFullText.DocumentsType.FLASHCARD)
				{
					var flashCardPage = await flashCardPageService.GetByIdAsync(item.ID);
					if (flashCardPage != null)
						searchItemId = flashCardPage.FlashCardId;
				}


				if (searchItemId != null)
				{
					var res = _tagsWordsBySearchItemId.TryGetValue(searchItemId, out var inv);

					IndexSearchResultDTO itemToModifie = null;
					if (res == false)
					{
						itemToModifie = _AddIndexSearchAndBuiltKeywordsDictionnary(item, searchItemId, keywordToSearch, dictRestrictedIndexSearch);

						if (itemToModifie != null)
							dictFinalIndexSearchIndexWithScore.Add(searchItemId, itemToModifie);
					}
					else
					{
						itemToModifie = _UpdateIndexSearchAndKeywordsDictionnary(item, searchItemId, dictFinalIndexSearchIndexWithScore);
					}
				}

				searchItemId = null;
			}

			return dictFinalIndexSearchIndexWithScore.Values.ToList();
		}

		/// <summary>
		/// Averages each item's keyword scores and removes any item where some keyword scored 0, so
		/// every query keyword must have matched. With more than one keyword the color is
		/// recomputed from the average: above 0.66 GREEN, above 0.33 BLUE, otherwise RED; with a
		/// single keyword the color from the hits stays. When Score starts at 0, scores 0.9 and 0.6
		/// give 1.5 / 2 = 0.75, so GREEN.
		/// </summary>
		private IEnumerable<IndexSearchResultDTO> CalculateFinalOrderedScore(IEnumerable<IndexSearchResultDTO> listIndexSearch)
		{
			var listIndexWithCalculedScore = listIndexSearch.ToList();

			if (listIndexWithCalculedScore.Count > 0)
			{
				for (int i = 0; i < listIndexWithCalculedScore.Count; i++)
				{
					var allKeywordResultSucceded = true;
					for (int j = 0; j < listIndexWithCalculedScore[i].KeyWordsResult.Count; j++)
					{
						if (listIndexWithCalculedScore[i].KeyWordsResult.ElementAt(j).Value.Score == 0)
						{
							// Removing shifts the next item into index i, so i is stepped back and
							// the outer increment lands on that item again. The partial sum
							// already added to the removed item no longer matters.
							listIndexWithCalculedScore.Remove(listIndexWithCalculedScore[i]);
							allKeywordResultSucceded = false;
							i--;
							break;
						}

						listIndexWithCalculedScore[i].Score += listIndexWithCalculedScore[i].KeyWordsResult.ElementAt(j).Value.Score;
					}

					if (allKeywordResultSucceded)
					{
						listIndexWithCalculedScore[i].Score = listIndexWithCalculedScore[i].Score / listIndexWithCalculedScore[i].KeyWordsResult.Count();
						if (listIndexWithCalculedScore[i].KeyWordsResult.Count > 1)
						{
							if (listIndexWithCalculedScore[i].Score > 0.66)
							{
								listIndexWithCalculedScore[i].ColorResult = ColorResultType.GREEN;
							}
							else if (listIndexWithCalculedScore[i].Score <= 0.66 && listIndexWithCalculedScore[i].Score > 0.33)
							{
								listIndexWithCalculedScore[i].ColorResult = ColorResultType.BLUE;
							}
							else
							{
								listIndexWithCalculedScore[i].ColorResult = ColorResultType.RED;
							}
						}
					}
				}

				listIndexWithCalculedScore = listIndexWithCalculedScore.OrderByDescending(n => n.Score).ToList();
			}

			return listIndexWithCalculedScore;
		}
	}
}
