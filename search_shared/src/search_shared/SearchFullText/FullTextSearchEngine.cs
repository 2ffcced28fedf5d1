using System;
using System.Collections.Generic;
using System.IO;

namespace search_shared.SearchFullText
{
  /// <summary>
  /// Combines a tokenizer and a reverse index. Documents and queries both pass through the same
  /// Tokenizer instance.
  /// </summary>
  public class FullTextSearchEngine : IFullTextSearchEngine, IDisposable
  {
    /// <summary>
    /// Reverse index
    /// </summary>
    /// <value>
    /// The index.
    /// </value>
    private Index Index { get; set; }

    /// <summary>
    /// Tokenizer
    /// </summary>
    /// <value>
    /// The tokenizer.
    /// </value>
    private ITokenizer Tokenizer { get; set; }

    /// <summary>
    /// Gets the size of the index.
    /// </summary>
    /// <value>
    /// The count.
    /// </value>
    public int Count { get { return this.Index.NumberOfDocument; } }

    /// <summary>
    /// Initializes a new instance of the <see cref="FullTextSearchEngine"/> class.
    /// </summary>
    public FullTextSearchEngine()
    {
      this.Index = new Index();
      this.Tokenizer = new BasicTokenizer();
    }
    
    /// <summary>
    /// Adds a document into the index.
    /// </summary>
    /// <param name="id">Identifier of the document. Must be unique in the index.</param>
    /// <param name="lines">Content of the document organised in lines</param>
    /// <param name="markers">Markers concerned by the document</param>
    public void AddDocument(string id, IList<string> lines, IList<MarkerLine> markers)
    {
      // The tokenizer maps each token to a list of integers, and the index stores that map along
      // with the document's markers.
      IDictionary<string, IList<int>> dictionary = this.Tokenizer.Tokenize(lines, markers);
      this.Index.AddDocument(id, dictionary, markers);
    }

    /// <summary>
    /// Remove a document from the index.
    /// </summary>
    /// <param name="id">Identifier of the document to remove.</param>
    public void RemoveDocument(string id)
    {
      this.Index.RemoveDocument(id);
    }

    /// <summary>
    /// Recompute the vectors of the documents in the index.
    /// </summary>
    public void UpdateIndex()
    {
      this.Index.ComputeDocumentsVectors();
    }

    /// <summary>
    /// Search tokens in the indexed documents.
    /// </summary>
    /// <param name="query">Query.</param>
    /// <returns>A list of results</returns>
    public IList<SearchResult> Search(string query, float threshold=0.8f)
    {
      // The query is tokenized by the same tokenizer as the documents, so that equal words produce
      // equal tokens.
      IList<string> tokens = Tokenizer.Tokenize(query);
      return this.Index.Search(tokens,threshold);
    }

    /// <summary>
    /// Saves the state of the index in the given stream.
    /// </summary>
    /// <param name="stream">The stream.</param>
    public void SaveIndex(Stream stream)
    {
      Corpus corpus = this.GetCorpus();
      corpus.WriteInStream(stream);
    }

    /// <summary>
    /// Loads the state of an index in the given stream.
    /// </summary>
    /// <param name="stream">The stream.</param>
    public void LoadIndex(Stream stream)
    {
      // The current index is released before the stream is read. A null Index (after Dispose) is
      // simply skipped.
      if (this.Index != null)
      {
        this.Index.Dispose();
      }

      Corpus corpus = new Corpus();
      corpus.ReadInStream(stream);
      this.Index = new Index(corpus);
    }

    /// <summary>
    /// Gets the document object associated to the given id and construct its corresponding term vector
    /// </summary>
    /// <param name="id">Document identifier</param>
    /// <param name="TokensID">Dictionary where the key is a token name, and the value its identifier</param>
    /// <returns>The document with its terms vector</returns>
    public Document GetDocument(string id, IDictionary<string, int> TokensID)
    {
      // An unknown id throws a plain Exception rather than returning null.
      if (!Index.VectorsDocuments.ContainsKey(id))
      {
        throw new Exception("The document with id \"" + id + "\" wasn't found in the index !");
      }

      Document doc = new Document();
      doc.ID = id;
      doc.Tokens = new List<Token>();

      // construction of the list of tokens with their respective weight
      foreach (KeyValuePair<string, float> tf_idf in Index.VectorsDocuments[id])
      {
        // TF is rebuilt as the stored value times the number of terms in the document vector,
        // rounded up: 0.25 with 8 terms gives 2. DF is the number of documents listed for the
        // token.
        Token t = new Token()
        {
          ID = TokensID[tf_idf.Key],
          TF = (int)Math.Ceiling(Index.InfosIndex[tf_idf.Key][id].TF * Index.VectorsDocuments[id].Count),
          DF = Index.InfosIndex[tf_idf.Key].Count,
          TFIDF = tf_idf.Value,
          MarkersID = Index.InfosIndex[tf_idf.Key][id].MarkersID
        };

        doc.Tokens.Add(t);
      }

      return doc;
    }

    /// <summary>
    /// Gets the corpus of the index
    /// </summary>
    /// <returns>Corpus object</returns>
    public Corpus GetCorpus()
    {
      Corpus corpus = new Corpus();

      // Token IDs follow the enumeration order of InfosIndex.Keys, and TokensName is built from
      // the same keys. Token ID i therefore names TokensName[i], as long as the index is not
      // changed in between.
      IDictionary<string, int> TokensID = getTokensID();

      corpus.TokensName = new List<string>(Index.InfosIndex.Keys);
      corpus.Markers = Index.Markers;

      foreach (string id in Index.VectorsDocuments.Keys)
      {
        Document doc = GetDocument(id, TokensID);          
        corpus.Documents.Add(doc);
      }

      return corpus;
    }

    /// <summary>
    /// Gets a dictionary that associate a token name with an their identifier
    /// </summary>
    /// <returns>
    /// Token dictionary
    /// </returns>
    public IDictionary<string, int> getTokensID()
    {
      IDictionary<string, int> TokensID = new Dictionary<string, int>();

      // IDs are consecutive and start at 0.
      int cpt = 0;
      foreach (string token in Index.InfosIndex.Keys)
      {        
        TokensID.Add(token, cpt++);
      }

      return TokensID;
    }

    /// <summary>
    /// LoadIndex can still be used after disposal, because it builds a new Index when the current
    /// one is null.
    /// </summary>
    public void Dispose()
    {
      Index.Dispose();
      this.Index = null;
    }
  }
}
