using search_shared.String;
using System;

namespace search_shared.SearchTitle
{
  public abstract class AbstractSearchResults
  {
    public string _objectID { get; set; }
    private float __searchScore;
    /// <summary>
    /// The setter multiplies by 100, so assigning 0.85 stores 85. Assigning a value read from the
    /// getter scales it again.
    /// </summary>
    public float _searchScore
    {
      get { return __searchScore; }
      set { __searchScore = value * 100; }
    }
    public int _titleLength;

    /// <summary>
    /// Initializes a new instance of the <see cref="AbstractSearchResults"/> class.
    /// </summary>
    /// <param name="objectID">Linked object identifyer</param>
    /// <param name="searchScore">Search score</param>
    public AbstractSearchResults(string objectID, float searchScore)
    {
      this._objectID = objectID;
      this._searchScore = searchScore;
    }

    /// <summary>
    /// Inverses the comparison method between two objects
    /// </summary>
    /// <param name="x">First SearchResults object</param>
    /// <param name="y">Second SearchResults object</param>
    /// <returns></returns>
    public static Int32 CompareSearchResults(AbstractSearchResults x, AbstractSearchResults y)
    {
      // The result is negated so that higher scores sort first.
      return -x.__searchScore.CompareTo(y.__searchScore);
    }
  }
}
