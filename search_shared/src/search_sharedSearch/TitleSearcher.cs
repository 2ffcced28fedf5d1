/*
 * Indexes note titles and ranks them against a search sentence by fuzzy word matching. Each title
 * is split into normalized words once, when it is added. A search splits the query into unique
 * words and pairs each one with its closest title word in every note, using Jaro-Winkler
 * similarity. The per-note scores go into a SortedSearchResults, which receives the searcher's
 * threshold.
 */
using System.Collections.Generic;
using search_shared.SearchTitle;
using search_shared.String;

namespace search_sharedSearch
{
    public class TitleSearcher
    {
        /// <summary>
        /// One indexed title: its ID, the character length of the raw title, and each normalized
        /// title word mapped to the integer list StringSplitter extracted for it.
        /// </summary>
        private class Note
        {
            public string _noteID;
            public int _titleLength;
            public Dictionary<string, List<int>> _titleWords;

            public Note(string noteID, int titleLength, Dictionary<string, List<int>> titleWords)
            {
                _noteID = noteID;
                _titleLength = titleLength;
                _titleWords = titleWords;
            }
        }

        private List<Note> _notes;
        /// <summary>
        /// Handed to SortedSearchResults on each search, so filtering by score happens inside that
        /// class, not here.
        /// </summary>
        private float _threshold = 1.0f;

        public TitleSearcher()
        {
            _notes = new List<Note>();
        }

        public TitleSearcher(IEnumerable<KeyValuePair<string, string>> l_texts)
        {
            _notes = new List<Note>();

            foreach (KeyValuePair<string, string> pair in l_texts)
            {
                _notes.Add(new Note(pair.Key, pair.Value.Length, StringSplitter.ExtractNormalizedLocalizedWords(StringSplitter.SplitLocateAndNormalize(pair.Value))));
            }
        }

        ~TitleSearcher()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (_notes != null)
            {
                _notes.Clear();
            }
            // With the list null, Count reports 0 and Add starts a new list.
            _notes = null;
        }

        public SortedSearchResults SearchNotesByTitle(string searchedSentence)
        {
            SortedSearchResults sortedSearchResults = new SortedSearchResults(_threshold);

            string[] searchedWords = StringSplitter.SplitAndNormalize(searchedSentence, 1);
            // Removing duplicates means a repeated query word adds to a note's score only once. A
            // query with no words returns the empty result set.
            searchedWords = StringSplitter.FilterDuplicates(searchedWords);

            if (searchedWords.Length > 0)
            {
                for (int iNote = 0; iNote < _notes.Count; iNote++)
                {
                    // A result is computed for every note, and TryAdd decides which ones are kept.
                    SearchResult searchResult = ComputeSearchResult(ref searchedWords, iNote);
                    sortedSearchResults.TryAdd(searchResult);
                }
            }

            return sortedSearchResults;
        }

        public void Add(string noteID, string noteTitle)
        {
            if (_notes == null)
            {
                _notes = new List<Note>();
            }
            _notes.Add(new Note(noteID, noteTitle.Length, StringSplitter.ExtractNormalizedLocalizedWords(StringSplitter.SplitLocateAndNormalize(noteTitle))));
        }

        public int Count()
        {
            if (_notes == null)
            {
                return 0;
            }
            return _notes.Count;
        }

        private SearchResult ComputeSearchResult(ref string[] searchedWords, int iNote)
        {
            string id = _notes[iNote]._noteID;
            List<SearchResult.foundWord> foundWords = new List<SearchResult.foundWord>();
            float score = 0.0f;
            JaroWinkler.reco reco = JaroWinkler.reco.NOTFOUND;

            IEnumerable<string> titleWords = _notes[iNote]._titleWords.Keys;

            foreach (string searchedWord in searchedWords)
            {
                // The cutoff of 0.74 is passed to the matcher. A returned Value above zero is
                // treated as a match and recorded with the word's stored integers.
                KeyValuePair<string, float> closestWord = JaroWinkler.findClosestWordInList(searchedWord, ref titleWords, out reco, 0.74f);
                // For a prefix match, this is query length over matched-word length, so "not"
                // against "notes" gives 3/5 = 0.6. Any other match gets 1.
                float temp = (reco == JaroWinkler.reco.PREFIX) ? (float)searchedWord.Length / closestWord.Key.Length : 1.0f;

                if (closestWord.Value > 0.0f)
                {
                    foundWords.Add(new SearchResult.foundWord(closestWord.Key, reco, temp, _notes[iNote]._titleWords[closestWord.Key].ToArray()));
                }
                // Scores add across query words, so two words at 0.9 each give 1.8.
                score += closestWord.Value;
            }

            titleWords = null;

            return new SearchResult(id, score, _notes[iNote]._titleLength, foundWords.ToArray());
        }
    }
}
