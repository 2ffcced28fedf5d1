/*
 * Holds one record's ID with two public maps that start empty: string keys to inner
 * string-to-float maps, and string keys to MarkerLine lists.
 */
using System.Collections.Generic;

namespace search_shared.SearchFullText
{
  public class RecordSearch
  {
    public string ID { get; set; }

    public IDictionary<string, IDictionary<string, float>> tokens;
    public IDictionary<string, IList<MarkerLine>> markers;

    public RecordSearch(string ID)
    {
      this.ID = ID;
      // Both maps exist from construction, so callers can add entries without a null check.
      this.tokens = new Dictionary<string, IDictionary<string, float>>();
      this.markers = new Dictionary<string, IList<MarkerLine>>();
    }
  }
}
