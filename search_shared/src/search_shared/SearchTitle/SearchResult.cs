using search_shared.String;
using System;

namespace search_shared.SearchTitle
{
  public class SearchResult : AbstractSearchResults
  {
    public int[] _annotations;

    /// <summary>
    /// Initializes a new instance of the search result 
    /// </summary>
    /// <param name="objectID">Object identifier</param>
    public SearchResult(string objectID) : base(objectID, 0)
    {
      this._titleLength = 0;
      // Starts as an empty array rather than null, so readers don't need a null check.
      this._annotations = new int[0];
    }

    /// <summary>
    /// Initializes a new instance of the search result
    /// </summary>
    /// <param name="objectID">Object identifier</param>
    /// <param name="searchScore">Search score</param>
    /// <param name="titleLength">Title length</param>
    public SearchResult(string objectID, float searchScore, int titleLength, foundWord[] foundWords) : base(objectID, searchScore)
    {
      this._titleLength = titleLength;
      this.computeAnnotation(foundWords);
    }

    /// <summary>
    /// Returns a string representation of the search result
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      return string.Empty
        + this._objectID + "\t"
        + this._searchScore.ToString() + "\t";
    }

    /// <summary>
    /// Compute the exact matching of words in the searched result
    /// </summary>
    /// <param name="foundWords"></param>
    public void computeAnnotation(foundWord[] foundWords)
    {
      // One entry per title character. 0 is reco.NOTFOUND, the enum's first member, and means the
      // character was not matched.
      this._annotations = new int[this._titleLength];

      for (int c = 0; c < this._titleLength; c++)
      {
        this._annotations[c] = 0;
      }

      // When two found words overlap, the later word overwrites the recognition type of the
      // earlier one.
      foreach (var fw in foundWords)
      {
        int recoType = (int)fw._recoType;

        // _posLength holds (start, length) pairs. Each length is scaled by the prefix rate and
        // rounded, so length 6 with rate 0.5 marks 3 characters.
        for (int p = 0; p < fw._posLength.Length; p += 2)
        {
          int index   = fw._posLength[p];
          int length  = (int)Math.Round(fw._posLength[p + 1] * fw._prefixRate, 0);

          // start + scaled length must not exceed _titleLength, or the write goes out of range.
          for (int i = index; i < index + length; i++)
          {
            this._annotations[i] = recoType;
          }
        }
      }
    }

    #region FoundWord
    public class foundWord
    {
      public string _word;
      public float _prefixRate;
      public JaroWinkler.reco _recoType;
      public int[] _posLength;

      public foundWord(string word, JaroWinkler.reco recoType, float prefixRate, int[] posLength)
      {
        this._word = word;
        this._recoType = recoType;
        this._prefixRate = prefixRate;
        this._posLength = posLength;
      }
    }
    #endregion
  }
}
