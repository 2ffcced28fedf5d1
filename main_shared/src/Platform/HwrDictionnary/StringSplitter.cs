/*
 * Extension methods that split sentences into words for indexing, built on the StringConverter
 * normalizers. SplitAndNormalize and ExtractNormalizedWords produce uppercase word lists without
 * accents. SplitAndLocate and SplitLocateAndNormalize also record where each word starts in the
 * sentence, and ExtractNormalizedLocalizedWords groups located words by their normalized form.
 * Only the space character separates words.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace main_shared.Platform.HwrDictionnary
{
    public static class StringSplitter
    {
        /// <summary>
        /// The order matters: the sentence is uppercased, then accents are stripped and ligatures
        /// split, then non-letters become spaces. "l'été" goes to "L'ÉTÉ", then "L'ETE", then "L
        /// ETE", giving ["L", "ETE"], or only ["ETE"] with minLength 3.
        /// </summary>
        public static string[] SplitAndNormalize(this string sentence, int minLength = 1)
        {
            sentence = sentence.ToUpper();
            sentence = sentence.RemoveDiacritics();
            sentence = sentence.ConvertNonRegularChars();
            return sentence.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Where(s => s.Length >= minLength).ToArray();
        }

        /// <summary>
        /// Keeps the first occurrence of each word in input order, comparing words with exact,
        /// case-sensitive equality.
        /// </summary>
        public static string[] FilterDuplicates(this string[] words)
        {
            List<string> res = new List<string>();
            foreach (string s in words)
            {
                if (!res.Contains(s))
                {
                    res.Add(s);
                }
            }
            return res.ToArray();
        }


        /// <summary>
        /// Every separator adds one to the offset, even between consecutive spaces, so offsets
        /// index the original sentence: "ab  cd" yields ("ab", 0) and ("cd", 4).
        /// </summary>
        public static List<KeyValuePair<string, int>> SplitAndLocate(this string sentence)
        {
            List<KeyValuePair<string, int>> res = new List<KeyValuePair<string, int>>();

            int index = 0;

            string[] words = sentence.Split(new char[] { ' ' });

            foreach (string w in words)
            {
                if (w != string.Empty)
                {
                    res.Add(new KeyValuePair<string, int>(w, index));
                    index += w.Length;
                }
                index++;
            }

            return res;
        }

        /// <summary>
        /// Results are distinct and come back in the sort order of the default string comparer, not
        /// in order of appearance.
        /// </summary>
        public static string[] ExtractNormalizedWords(this string sentence, int minLength = 3)
        {


            string[] s = sentence.SplitAndNormalize(minLength);

            SortedSet<string> se = new SortedSet<string>();

            foreach (string sst in s)
            {
                if (!se.Contains(sst))
                {
                    se.Add(sst);
                }
            }

            return se.ToArray();
        }

        /// <summary>
        /// ConvertNonRegularChars keeps the length, so offsets match the original sentence. Each
        /// value holds the start and the length of the word before normalization: "Été, là" yields
        /// ("ETE", [0, 3]) and ("LA", [5, 2]). A ligature makes the key longer than the stored
        /// length.
        /// </summary>
        public static List<KeyValuePair<string, List<int>>> SplitLocateAndNormalize(this string sentence)
        {
            List<KeyValuePair<string, List<int>>> res = new List<KeyValuePair<string, List<int>>>();

            sentence = sentence.ConvertNonRegularChars();
            int index = 0;

            string[] words = sentence.Split(new char[] { ' ' });

            foreach (string w in words)
            {
                if (w != string.Empty)
                {
                    int nextIndex = index + w.Length;
                    List<int> pl = new List<int>
                    {
                        index,
                        w.Length
                    };
                    res.Add(new KeyValuePair<string, List<int>>(w.RemoveDiacritics().ToUpper(), pl));
                    index = nextIndex;
                }
                index++;
            }

            return res;
        }

        /// <summary>
        /// The first list seen for a key is stored as it is, and later lists for the same key are
        /// appended to it. That input list is therefore changed, and the value becomes a flat run
        /// of start, length pairs, such as [0, 3, 9, 3] for a word found twice.
        /// </summary>
        public static Dictionary<string, List<int>> ExtractNormalizedLocalizedWords(this List<KeyValuePair<string, List<int>>> locaWords)
        {
            Dictionary<string, List<int>> res = new Dictionary<string, List<int>>();

            foreach (var locaWord in locaWords)
            {
                if (!res.ContainsKey(locaWord.Key))
                {
                    res.Add(locaWord.Key, locaWord.Value);
                }
                else
                {
                    res[locaWord.Key].AddRange(locaWord.Value);

                }
            }
            return res;
        }

    }
}
