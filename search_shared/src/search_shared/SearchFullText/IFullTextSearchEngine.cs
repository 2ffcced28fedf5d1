/*
 * Contract for a full-text engine: adding and removing documents as lines with line markers,
 * rebuilding the index, fuzzy search against a threshold (0.8 by default), saving and loading
 * through streams, and access to the corpus and token IDs.
 */
using System.Collections.Generic;
using System.IO;

namespace search_shared.SearchFullText
{
    interface IFullTextSearchEngine
    {

       void AddDocument(string id, IList<string> lines, IList<MarkerLine> marker);
       void RemoveDocument(string id);

        void UpdateIndex();

        IList<SearchResult> Search(string query, float threshold = .8f);

        void SaveIndex(Stream stream);

        void LoadIndex(Stream stream);
        Document GetDocument(string id, IDictionary<string, int> TokensID);
        Corpus GetCorpus();

        IDictionary<string, int> getTokensID();



    }
}
