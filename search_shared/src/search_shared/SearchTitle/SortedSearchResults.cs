using System;
using System.Collections.Generic;

namespace search_shared.SearchTitle
{
  /// <summary>
  /// Search results sorted by score
  /// </summary>
  public class SortedSearchResults : SortedSet<AbstractSearchResults>
  {
    public float _threshold;

    /// <summary>
    /// The threshold is compared with the score after the ×100 scaling, so it is on a 0–100 scale.
    /// </summary>
    public SortedSearchResults(float THRESHOLD = 0) : base(new ByScore())
    {
      this._threshold = THRESHOLD;
    }

    public void TryAdd(SearchResult res)
    {
      // Results below the threshold are dropped silently. SortedSet also ignores an item that
      // compares equal to one already present.
      if (res._searchScore >= _threshold)
        base.Add(res);
    }

    public override string ToString()
    {
      string output = string.Empty;
      foreach (var item in this)
      {
        output += item?.ToString() + "\n";
      }
      return output;
    }
  }

  /// <summary>
  /// Search results comparatore
  /// </summary>
  public class ByScore : IComparer<AbstractSearchResults>
  {
    /// <summary>
    /// Compare two search results entities.
    /// </summary>
    /// <param name="x">The first object to compare.</param>
    /// <param name="y">The second object to compare.</param>
    public int Compare(AbstractSearchResults x, AbstractSearchResults y)
    {
      // Ties are broken by shorter title first, then by object ID using culture-sensitive
      // comparison. Only entries equal on all three count as duplicates.
      int searchResult = SearchResult.CompareSearchResults(x, y);
      if (searchResult == 0) searchResult = x._titleLength.CompareTo(y._titleLength);
      if (searchResult == 0) searchResult = string.Compare(x._objectID, y._objectID);
      return searchResult;
    }
  }
}
