/*
 * Helpers that normalize text before tokenizing and matching: removing diacritics and ligatures,
 * replacing punctuation, symbols or digits with spaces, collapsing repeated blanks, and searching
 * and replacing substrings. Most helpers replace unwanted characters with spaces instead of
 * deleting them, so word boundaries survive and RemoveDuplicateBlank can then collapse the gaps.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace search_shared.SearchFullText
{

    public static class StringConverter 
    {

        /// <summary>
        /// Canonical decomposition (FormD) leaves these characters intact, so SplitLigatures
        /// expands them to their letter sequences here.
        /// </summary>
        private static Dictionary<char, string> ligatureMap = new Dictionary<char, string>()
        {
            {'Ĳ', "IJ" }, {'ĳ', "ij"}, {'Œ', "OE"}, {'œ', "oe"}, {'Æ', "AE"}, {'æ', "ae"}, {'ß', "ss"},
            {'Ǆ', "DZ"}, {'ǅ', "Dz"}, {'ǆ', "dz"}, {'Ǉ', "LJ"}, {'ǈ', "Lj"}, {'ǉ', "lj"},
            {'Ǌ', "NJ"}, {'ǋ', "Nj"}, {'ǌ', "nj"}, {'Ǳ', "DZ"}, {'ǲ', "Dz"}, {'ǳ', "dz"}
        };

        /// <summary>
        /// Decomposes to FormD, drops non-spacing marks (the separated accents), recomposes to
        /// FormC and expands ligatures: "Œuvre été" becomes "OEuvre ete".
        /// </summary>
        public static string RemoveDiacritics(this string text) 
        {

               try {
                

                string FormD = text.Normalize(NormalizationForm.FormD);

                StringBuilder sb = new StringBuilder();

                foreach (char c in FormD)
                {

                    if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark)
                    {
                        sb.Append(c);
                    }

                }

                text = sb.ToString().Normalize(NormalizationForm.FormC);

                return SplitLigatures(text);

               
                


            }
            catch(Exception) {
                // If normalization throws, the input comes back unchanged; for null input the
                // exception is caught and null is returned.
                return text;
            }


        }

        /// <summary>
        /// Punctuation and symbols each become one space, so the string length is kept.
        /// </summary>
        public static string RemovePunctuation(this string text)
        {
            

            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                if (Char.IsPunctuation(c) || Char.IsSymbol(c)) sb.Append(' ');
                else sb.Append(c);
            }
            return sb.ToString();

        }
        
        /// <summary>
        /// Works like RemovePunctuation, but digits also become spaces: "a-1b" becomes "a  b".
        /// </summary>
        public static string RemovePonctuationSymbolDigit(this string text)
        {


            StringBuilder sb = new StringBuilder();
            foreach (var c in text)
            {
                if (Char.IsPunctuation(c) || Char.IsSymbol(c) || Char.IsDigit(c)) sb.Append(' ');
                else sb.Append(c);
            }
            return sb.ToString();
              



        }

        /// <summary>
        /// Returns non-overlapping positions, because the search resumes value.Length after each
        /// hit, so "aaaa" searched for "aa" gives [0, 2].
        /// </summary>
        public static List<int> AllIndexesOf(this string str, string value)
        {
            if (string.IsNullOrEmpty(value))
                throw new ArgumentException("the string to find may not be empty", "value");
            List<int> indexes = new List<int>();
            for (int index = 0; ; index += value.Length) 
            {

                index = str.IndexOf(value, index);
                if (index == -1)
                    return indexes;
                indexes.Add(index);
            }
        }

        /// <summary>
        /// Replaces each occurrence of pattern with value (note the parameter order). Searching
        /// resumes after the inserted value so its text is not rescanned: "a-b".ReplaceString("--",
        /// "-") gives "a--b".
        /// </summary>
        public static string ReplaceString(this string str, string value, string pattern)
        {
            string res = str;

            if (string.IsNullOrEmpty(value) || string.IsNullOrEmpty(pattern))
                throw new ArgumentException("the string to find may not be empty", "value");
            for (int index = 0; ; index += value.Length)
            {

                index = res.IndexOf(pattern, index);

                if (index == -1)
                    return res;

                res = res.Remove(index, pattern.Length).Insert(index, value);
            }

        }
       

        /// <summary>
        /// Collapses runs of the space character into one, but not tabs or other whitespace.
        /// lastChar starts as a non-space, so a single leading space is kept.
        /// </summary>
        public static string RemoveDuplicateBlank(this string text)
        {

            char lastChar = 'a';
            string ret = string.Empty;

            foreach(char c in text)
            {
                if(lastChar == ' ' && c == ' ')
                {

                } else
                {
                    ret += c;
                    lastChar = c;
                }
            }

            return ret;

        }

        /// <summary>
        /// Keeps only the first occurrence of each character: "banana" becomes "ban".
        /// </summary>
        public static string RemoveDuplicate(this string text)
        {
            List<char> charSet = new List<char>();
            string ret = string.Empty;

            foreach(char c in text)
            {
                if (!charSet.Contains(c))
                {
                    ret += c;
                    charSet.Add(c);
                }
            }

            return ret;
        }
        public static string SplitLigatures(this string text)
        {
            StringBuilder sb = new StringBuilder();
            string tmp = string.Empty;
            foreach (var c in text)
            {
                if(ligatureMap.TryGetValue(c, out tmp))
                {
                    sb.Append(tmp);
                }
                else
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }


        /// <summary>
        /// Any character that is not a letter, decimal digit, letter number or combining mark
        /// becomes a space, so the length is kept.
        /// </summary>
        public static string ConvertNonRegularChars(this string text) 
        {
            StringBuilder sb = new StringBuilder();
            int count = 0;

            foreach (char c in text)
            {
                if(CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.UppercaseLetter && CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.LowercaseLetter 
                    && CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.DecimalDigitNumber && CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.LetterNumber
                    && CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark && CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.SpacingCombiningMark
                    && CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.TitlecaseLetter)
                {
                    sb.Append(' ');
                    count++;
                }

                else {

                    sb.Append(c);
                    count++;
                }

            }
            return sb.ToString();
        }

        /// <summary>
        /// Keeps only the uppercase and lowercase letters and decimal digits of the FormD form and
        /// drops non-spacing marks. Everything else, including titlecase letters such as 'ǅ' and
        /// spacing marks, becomes a space before recomposition and ligature expansion: "Dé-jà"
        /// becomes "De ja".
        /// </summary>
        public static string RemoveDiacriticsAndConvertNonRegularChars(this string text)
        {
            string FormD = text.Normalize(NormalizationForm.FormD);

            StringBuilder sb = new StringBuilder();

            foreach (var c in FormD)
            {
                if(CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.UppercaseLetter || CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.LowercaseLetter 
                    || CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.DecimalDigitNumber) 
                {
                    if(CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark) 
                    {
                        sb.Append(c);

                        continue;
                    }
                }

                if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark)
                    continue;

                sb.Append(' ');

            }

            return SplitLigatures(sb.ToString().Normalize(NormalizationForm.FormC));

        }

        public static string removeLastWord(this string s)
        {
            // Trailing spaces are ignored when finding the last space, and the cut is made on the original
            // string. Without a space, LastIndexOf gives -1 and Substring throws.
            return s.Substring(0, s.TrimEnd().LastIndexOf(" ", s.TrimEnd().Length - 1));
        }
    }

    

}
