/*
 * Holds an in-memory inverted index. For each token it keeps the documents that contain it, with a
 * normalized term frequency and the positions of its line markers in a shared marker list.
 * Documents enter through AddDocument or the Corpus constructor, and ComputeDocumentsVectors must
 * then run to refresh the per-document TF-IDF vectors, which RemoveDocument also uses to check
 * that an ID exists. Search compares every index token with each query token by fuzzy similarity,
 * groups hits per document, builds SearchResult objects, and rescales their scores into color
 * bands before sorting.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace search_shared.SearchFullText
{


    class Index : IDisposable
    {

        /// <summary>
        /// Maps token → (document ID → term frequency and marker indices); it is a SortedDictionary
        /// after ResetIndex.
        /// </summary>
        public IDictionary<string, IDictionary<string, IndexTokenInfo>> InfosIndex { get; private set; } 
        /// <summary>
        /// Maps document ID → (token → TF-IDF weight); ComputeDocumentsVectors rebuilds it
        /// wholesale.
        /// </summary>
        public IDictionary<string, IDictionary<string, float>> VectorsDocuments  { get; private set; }
        /// <summary>
        /// Line markers of all added documents, concatenated in insertion order;
        /// IndexTokenInfo.MarkersID values index into this list.
        /// </summary>
        public IList<MarkerLine> Markers { get; set; }
        public int NumberOfDocument { get; private set; }

        public Index()
        {
            ResetIndex();
        }

        /// <summary>
        /// Rebuilds an index from a corpus. Token IDs index into corpus.TokensName, TF is divided
        /// by the document's token count, and the stored TF-IDF values are reused as the vectors.
        /// </summary>
        public Index(Corpus corpus) : this()
        {
            foreach(string tokenName in corpus.TokensName)
            {
                InfosIndex.Add(tokenName, new Dictionary<string, IndexTokenInfo>());
            }
            Markers = corpus.Markers;
            foreach (Document document in corpus.Documents)
            {
                VectorsDocuments.Add(document.ID, new Dictionary<string, float>());

                float nbTokens = document.Tokens.Count; 
                foreach (Token token in document.Tokens)
                {
                    string tokenName = corpus.TokensName[token.ID];
                    IndexTokenInfo infos = new IndexTokenInfo(token.TF / nbTokens, token.MarkersID);
                    InfosIndex[tokenName].Add(document.ID, infos);
                    VectorsDocuments[document.ID].Add(tokenName, token.TFIDF);
                }

            }

            NumberOfDocument = corpus.Documents.Count;
      
        }

       
        public void AddDocument(string id, IDictionary<string, IList<int>> tokens, IList<MarkerLine> markers)
        {

            IList<string> infoIndexToUpdate = tokens.Keys.ToList();

            foreach (string token in tokens.Keys)
            {
                // Offsets must be computed before Markers is replaced below, while Markers.Count
                // is still the size before the append.
                IList<int> offsets = tokens[token].Select(i => i + Markers.Count).ToList();
                if (!InfosIndex.ContainsKey(token))
                {
                    IDictionary<string, IndexTokenInfo> indextToken = new Dictionary<string, IndexTokenInfo>();
                    
                    
                    // TF starts as the raw occurrence count (the list length) and is normalized in
                    // the loop below.
                    IndexTokenInfo infos = new IndexTokenInfo(tokens[token].Count, offsets);

                    indextToken.Add(id, infos);
                    InfosIndex.Add(token, indextToken);

                }


                else InfosIndex[token][id] = new IndexTokenInfo(tokens[token].Count, offsets); 
            } 


            for (int i = 0; i < infoIndexToUpdate.Count; i++)
            {
                // Divides by the number of distinct tokens in the document, not by total
                // occurrences: a token seen 3 times among 10 distinct tokens gets TF 0.3.
                InfosIndex[infoIndexToUpdate[i]][id].TF /= tokens.Count;
            }

            List<MarkerLine> newMarkers = new List<MarkerLine>(Markers.Count + markers.Count);
            newMarkers.AddRange(Markers);
            newMarkers.AddRange(markers);

            Markers = newMarkers;

            NumberOfDocument += 1;

        }

       

        /// <summary>
        /// Recomputes every document vector from scratch as TF × ln(N / df), where df is the number
        /// of documents listing the token. Example: N = 10, df = 2 and TF = 0.1 give 0.1 × ln 5 ≈
        /// 0.161; a token found in every document gets 0.
        /// </summary>
        public void ComputeDocumentsVectors()
        {
            VectorsDocuments = new Dictionary<string, IDictionary<string, float>>();

            foreach (string tokenKey in InfosIndex.Keys)
            {
                foreach (string documentID in InfosIndex[tokenKey].Keys)
                {
                    float tfOfTermToDoc = InfosIndex[tokenKey][documentID].TF;
                    float nbDocsDeCorpusContainingToken = InfosIndex[tokenKey].Count;
                    // NumberOfDocument is an int and the divisor a float, so this division is
                    // floating-point.
                    float idfOfToken = (float)Math.Log(NumberOfDocument / nbDocsDeCorpusContainingToken);

                    float TFIDFtoken = tfOfTermToDoc * idfOfToken;
                    if (!VectorsDocuments.ContainsKey(documentID))
                    {
                        IDictionary<string, float> nVector = new Dictionary<string, float>();
                        nVector.Add(tokenKey, TFIDFtoken);
                        VectorsDocuments.Add(documentID, nVector);
                    }

                    VectorsDocuments[documentID][tokenKey] = TFIDFtoken;
                    
                   
                }


            }
        }

        /// <summary>
        /// Removes the document's entry from every token and drops tokens left with no documents.
        /// Existence is checked against VectorsDocuments, so an ID added since the last
        /// ComputeDocumentsVectors call is rejected. Markers is left unchanged, so the marker
        /// indices held by other documents stay valid.
        /// </summary>
        public void RemoveDocument(string ID)
        {


            if (!VectorsDocuments.ContainsKey(ID)) throw new Exception("The document with the ID " + ID + " does not exist in the index !");

            IList<string> tokenIndex = InfosIndex.Keys.ToList();

            for (int i = 0; i < tokenIndex.Count; i++)
            {
               
                    try
                    {
                        // Tokens that are absent from this document throw KeyNotFoundException
                        // here, and the catch below skips them.
                        IList<int> markersID = InfosIndex[tokenIndex[i]][ID].MarkersID;
                        // Empties the MarkersID list in place before the entry is dropped.
                        for (int j = markersID.Count - 1; j >= 0; j--) 
                        {
                            markersID.RemoveAt(j);
                        }
                        InfosIndex[tokenIndex[i]].Remove(ID);

                    if (InfosIndex[tokenIndex[i]].Count == 0) InfosIndex.Remove(tokenIndex[i]);
                }
                catch (Exception) { }
                      
            }

            // VectorsDocuments keeps the removed entry until ComputeDocumentsVectors next runs.
            NumberOfDocument--;
        }


        /// <summary>
        /// Clears the old collections before replacing them, so any outside reference to them also
        /// sees them empty.
        /// </summary>
        public void ResetIndex() {

            InfosIndex?.Clear();
            VectorsDocuments?.Clear();
            Markers?.Clear();
            InfosIndex = new SortedDictionary<string, IDictionary<string, IndexTokenInfo>>();
            VectorsDocuments = new Dictionary<string, IDictionary<string, float>>();
            Markers = new List<MarkerLine>();
            NumberOfDocument = 0;
        }

        
        /// <summary>
        /// Collects the matching documents and builds a SearchResult for each. It tracks the
        /// highest raw score per color, with the array slot given by the Color enum value, then
        /// rescales the scores and sorts by descending score.
        /// </summary>
        public IList<SearchResult> Search(IList<string> tokens, float threshold) 
        {
            
            IDictionary<string, RecordSearch> relatedResults = GetDocumentRelated(tokens, threshold);

            List<SearchResult> results = new List<SearchResult>();

            float[] scoreMaxima = new float[3];

            foreach (KeyValuePair<string, RecordSearch> entry in relatedResults)
            {
                SearchResult result =  new SearchResult(entry.Key, entry.Value, tokens);

                int index = (int)result.Color;
                scoreMaxima[index] = result.Score > scoreMaxima[index] ? result.Score: scoreMaxima[index];

                results.Add(result);
            }

            MakeScoreToProbabilities(results, scoreMaxima);

            results.Sort();

            return results;
        
            }

        

        /// <summary>
        /// Maps each raw score linearly into its color band (GREEN [0.67, 1], BLUE [0.34, 0.66],
        /// RED [0, 0.33]), so the best result of each color lands at the top of its band. Example:
        /// a BLUE score of 2 with a BLUE maximum of 4 gives 0.32 × 0.5 + 0.34 = 0.5.
        /// </summary>
        private void MakeScoreToProbabilities(List<SearchResult> searchResults, float[] scoreMaxima)
        {
            foreach (SearchResult result in searchResults)
            {
                float resA = result.Color == Color.GREEN ? 1 : result.Color == Color.BLUE ? 0.66f: 0.33f;
                float resB = result.Color == Color.GREEN ? 0.67f : result.Color == Color.BLUE ? 0.34f: 0f;
                
                int colorEnum = (int)result.Color;

                float score = result.Score;

                result.Score = (resA - resB) * (score / scoreMaxima[colorEnum]) + resB;
                
            }
        }


        /// <summary>
        /// For each query token, every index token with proximity at or above the threshold
        /// contributes to every document that contains it. An exact match scores 1; otherwise the
        /// proximity s goes through the logistic 1/(1 + e^(36 − 40s)) plus DIV, so s = 0.8 gives
        /// about 0.036, s = 0.9 about 0.518 and s = 1 about 1.0. Each document's record stores the
        /// score under query token → index token, along with the MarkerLines of that index token.
        /// </summary>
        private IDictionary<string, RecordSearch> GetDocumentRelated(IList<string> tokens, double threshold) 
        {
            IDictionary<string, RecordSearch> results = new Dictionary<string, RecordSearch>();

            // This is the logistic value at s = 0.8 (1/(1 + e^4) ≈ 0.018), added below as an
            // offset.
            float DIV = 1 / (1 + (float)Math.Exp(4));

            foreach (string token in tokens)
            {

                foreach (string tokenInIndex in InfosIndex.Keys)
                {
                    float score = StringDistance.ComputeProximityScore(token, tokenInIndex);
                    
                    if (score >= threshold) { 
                        
                        float scoreWithoutCont = 1 / (1 + (float)Math.Exp(36 - 40 * score));

                        float finalScore = token == tokenInIndex ? 1 : scoreWithoutCont + DIV;

                        foreach (KeyValuePair<string, IndexTokenInfo> dr in InfosIndex[tokenInIndex])
                        {
                                if (!results.ContainsKey(dr.Key))
                                {
                                
                                results[dr.Key] = new RecordSearch(dr.Key);
                                }

                                if (!results[dr.Key].tokens.ContainsKey(token))
                                {
                                results[dr.Key].tokens[token] = new Dictionary<string, float>();
                                }

                                results[dr.Key].tokens[token][tokenInIndex] = finalScore;

                                // MarkersID values are positions in the shared Markers list; they
                                // are resolved here into the marker objects.
                                results[dr.Key].markers[tokenInIndex] = InfosIndex[tokenInIndex][dr.Key].MarkersID.Select(i => Markers[i]).ToList();                 
                            }

                        }

                   }

            }

            return results;

        }

        /// <summary>
        /// Clears the collections without replacing them.
        /// </summary>
        public void Dispose()
        {
            InfosIndex?.Clear();
            VectorsDocuments?.Clear();
            Markers?.Clear();
        }
    }
}
