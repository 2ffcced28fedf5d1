/*
 * Turns text into lowercase, accent-free word tokens longer than two characters. The single-string
 * overload returns them as a flat list, and the line overload maps each token to the indices of
 * the lines where it occurs; both run the same StringConverter pipeline.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace search_shared.SearchFullText
{
    public class BasicTokenizer : ITokenizer
    {
        public IDictionary<string, IList<int>> Tokenize(IList<string> text, IList<MarkerLine> metadata)
        {

            if (text == null || metadata == null) throw new ArgumentNullException("Error : One of the argument (or both) is null !");

            // Metadata is only checked to have one entry per line; its contents are not read here.
            if (text.Count != metadata.Count) throw new ArgumentException("Error : number of lines != number of metadata");

            IDictionary<string, IList<int>> res = new Dictionary<string, IList<int>>();

            for (short i = 0; i < text.Count; i++)
            {

                // Example: "L'été 2020!" becomes "L ete" after accent, punctuation and digit
                // removal and blank collapsing, then "l ete", and only "ete" passes the length
                // filter.
                IList<string> tokens = StringConverter.RemoveDuplicateBlank(text[i].RemoveDiacritics().RemovePonctuationSymbolDigit()).Trim().ToLower().Split(' ').ToList().Where(x => x.Length > 2).ToList();

                foreach (string token in tokens)
                {
                    if (!res.ContainsKey(token))
                    {
                        res[token] = new List<int>();
                    }

                    // A token repeated on one line adds the same index again, so the list length
                    // counts occurrences.
                    res[token].Add(i);
                }

               
            }

            return res;
        }

        public IList<string> Tokenize(string text) {


            if (string.IsNullOrEmpty(text)) throw new ArgumentNullException("Error : text argument is null or empty !");

            return StringConverter.RemoveDuplicateBlank(text.RemoveDiacritics().RemovePonctuationSymbolDigit()).Trim().ToLower().Split(' ').ToList().Where(x => x.Length > 2).ToList();
        }


    }

    
}
