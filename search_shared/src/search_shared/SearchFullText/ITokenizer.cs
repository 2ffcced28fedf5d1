/*
 * Contract for splitting text into tokens, either as a flat list or mapped to the lines they occur
 * on.
 */
using System.Collections.Generic;

namespace search_shared.SearchFullText
{
    public interface ITokenizer
    {

        IList<string> Tokenize(string text);



        IDictionary<string, IList<int>> Tokenize(IList<string> text, IList<MarkerLine> metadata);


    }
}
