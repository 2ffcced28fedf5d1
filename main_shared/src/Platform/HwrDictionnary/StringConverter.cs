/*
 * Static string extension methods that normalize text for matching. They strip accents by Unicode
 * decomposition, replace punctuation, symbols, digits or other non-letter characters with spaces,
 * collapse blanks, and split single-character ligatures into two letters through a shared lookup
 * table. RemoveDiacritics and RemoveDiacriticsAndConvertNonRegularChars both finish with
 * SplitLigatures, so their output can be longer than their input. The replace-with-space methods
 * write one output character per input character, so positions stay aligned. The only state is the
 * ligature table, which is only read, so the methods can be chained freely, though the order of
 * the chain changes the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Globalization;

namespace main_shared.Platform.HwrDictionnary
{
    public static class StringConverter
    {
        public static string RemoveDiacritics(this string text)
        {
            try
            {
                // FormD splits a precomposed letter into its base and its combining marks, so "é"
                // becomes "e" plus a combining acute; dropping NonSpacingMark characters below
                // then leaves the bare base letter.
                var normalizedString = text.Normalize(NormalizationForm.FormD);
                var stringBuilder = new StringBuilder();

                foreach (var c in normalizedString)
                {
                    var unicodeCategory = CharUnicodeInfo.GetUnicodeCategory(c);
                    if (unicodeCategory != UnicodeCategory.NonSpacingMark)
                    {
                        stringBuilder.Append(c);
                    }
                }

                // The text is recomposed to FormC and then its ligatures are expanded, so "Cœur"
                // ends as "Coeur".
                text = stringBuilder.ToString().Normalize(NormalizationForm.FormC);
                return SplitLigatures(text);
            }
            catch (Exception)
            {
                // A null text makes Normalize throw, so null comes back. If the failure happens
                // inside SplitLigatures, text already holds the accent-stripped string and that is
                // returned.
                return text;
            }
        }

        /// <summary>
        /// Each punctuation or symbol character is replaced by one space rather than deleted, so
        /// "a,b" gives "a b" and the length and character positions stay unchanged.
        /// </summary>
        public static string RemovePunctuation(this string text)
        {
            StringBuilder output = new StringBuilder();
            foreach (char ch in text)
            {
                if (char.IsPunctuation(ch) || char.IsSymbol(ch))
                {
                    output.Append(' ');
                }
                else
                {
                    output.Append(ch);
                }
            }
            return output.ToString();
        }


        /// <summary>
        /// Uses the same one-for-one replacement as RemovePunctuation, but decimal digits also
        /// become spaces: "R2-D2" gives "R  D ".
        /// </summary>
        public static string RemovePonctuationSymbolDigit(this string text)
        {
            StringBuilder output = new StringBuilder();
            foreach (char ch in text)
            {
                if (char.IsPunctuation(ch) || char.IsSymbol(ch) || char.IsDigit(ch))
                {
                    output.Append(' ');
                }
                else
                {
                    output.Append(ch);
                }
            }
            return output.ToString();
        }

        /// <summary>
        /// Returns the start of each non-overlapping match, because after a hit the search resumes
        /// value.Length further on: "aaaa" searched for "aa" yields 0 and 2, not 0, 1 and 2. An
        /// empty value is rejected because the index would never advance.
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
        /// Replaces every occurrence of pattern with value (mind the argument order). The search
        /// restarts just past the inserted value, so a replacement is never rescanned: "aXbX" with
        /// value "YY" and pattern "X" becomes "aYYbX" at index 1, resumes at 3, then becomes
        /// "aYYbYY". Both arguments must be non-empty.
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
        /// Collapses each run of space characters to a single space. prec starts as a non-space, so
        /// one leading space is kept. Only ' ' counts, not tabs or other whitespace, and "a   b"
        /// gives "a b".
        /// </summary>
        public static string RemoveDuplicateBlank(this string text)
        {
            char prec = 'a';
            string res = string.Empty;

            foreach (char ch in text)
            {
                if (prec == ' ' && ch == ' ')
                {
                    // do nothing
                }
                else
                {
                    res += ch.ToString();
                    prec = ch;
                }
            }
            return res;
        }

        /// <summary>
        /// Keeps only the first occurrence of each character and preserves their order, so "banana"
        /// gives "ban". Comparison is exact, so 'a' and 'A' are distinct.
        /// </summary>
        public static string RemoveDuplicate(this string text)
        {
            List<char> tested = new List<char>();

            string res = string.Empty;

            foreach (char ch in text)
            {
                if (!tested.Contains(ch))
                {
                    res += ch.ToString();
                    tested.Add(ch);
                }
            }
            return res;
        }


        private static System.Collections.Generic.Dictionary<char, string> ligatureMap = new System.Collections.Generic.Dictionary<char, string>
        {
            { '\u0132', "IJ" },
            { '\u0133', "ij" },
            { '\u0152', "OE" },
            { '\u0153', "oe" },
            { '\u00C6', "AE" },
            { '\u00E6', "ae" },
            { '\u00DF', "ss" },
            { '\u01C4', "DZ" },
            { '\u01C5', "Dz" },
            { '\u01C6', "dz" },
            { '\u01C7', "LJ" },
            { '\u01C8', "Lj" },
            { '\u01C9', "lj" },
            { '\u01CA', "NJ" },
            { '\u01CB', "Nj" },
            { '\u01CC', "nj" },
            { '\u01F1', "DZ" },
            { '\u01F2', "Dz" },
            { '\u01F3', "dz" },
        };

        /// <summary>
        /// Each mapped character expands to two, so the output can be longer than the input, and
        /// every position after a ligature shifts by one per ligature.
        /// </summary>
        public static string SplitLigatures(this string text)
        {
            StringBuilder output = new StringBuilder();
            string ligature = string.Empty;
            foreach (char ch in text)
            {
                if (ligatureMap.TryGetValue(ch, out ligature))
                {
                    output.Append(ligature);
                }
                else
                {
                    output.Append(ch);
                }
            }
            return output.ToString();
        }

        /// <summary>
        /// Turns every character that is not a letter (upper, lower or title case), a letter
        /// number, a decimal digit or a combining mark into a space, one for one, so length and
        /// offsets are kept. Precomposed accented letters stay as they are: "l'été!" gives "l été
        /// ". Each half of a surrogate pair falls outside these categories and becomes its own
        /// space.
        /// </summary>
        public static string ConvertNonRegularChars(this string text)
        {
            StringBuilder res = new StringBuilder();
            int i = 0;
            foreach (char car in text)
            {
                if ((System.Globalization.CharUnicodeInfo.GetUnicodeCategory(car) != System.Globalization.UnicodeCategory.UppercaseLetter) &&
                    (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(car) != System.Globalization.UnicodeCategory.LowercaseLetter) &&
                    (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(car) != System.Globalization.UnicodeCategory.DecimalDigitNumber) &&
                    (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(car) != System.Globalization.UnicodeCategory.LetterNumber) &&
                    (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(car) != System.Globalization.UnicodeCategory.NonSpacingMark) &&
                    (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(car) != System.Globalization.UnicodeCategory.SpacingCombiningMark) &&
                    (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(car) != System.Globalization.UnicodeCategory.TitlecaseLetter))
                {
                    res.Append(' ');
                    i++;
                }
                else
                {
                    res.Append(car);
                    i++;
                }
            }
            return res.ToString();
        }

        /// <summary>
        /// Keeps only uppercase and lowercase letters and decimal digits; combining marks are
        /// dropped, so "é" gives "e", and anything else becomes a space. The inner mark test is
        /// always true here.
        /// </summary>
        public static string RemoveDiacriticsAndConvertNonRegularChars(this string text)
        {
            var normalizedString = text.Normalize(NormalizationForm.FormD);
            var stringBuilder = new StringBuilder();
            foreach (var c in normalizedString)
            {
                if ((System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) == System.Globalization.UnicodeCategory.UppercaseLetter) || (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) == System.Globalization.UnicodeCategory.LowercaseLetter) || (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) == System.Globalization.UnicodeCategory.DecimalDigitNumber))
                {
                    if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.NonSpacingMark)
                    {
                        stringBuilder.Append(c);
                    }
                }
                else if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.NonSpacingMark)
                {
                    stringBuilder.Append(' ');
                }
            }
            // Ligatures are expanded after recomposition, so "Æ", kept because it is an uppercase
            // letter, ends as "AE".
            return SplitLigatures(stringBuilder.ToString().Normalize(NormalizationForm.FormC));

        }


        /// <summary>
        /// Cuts the trimmed text at its last space; text without a space gives an empty string.
        /// </summary>
        public static string removeLastWord(this string s)
        {
            // Trailing spaces are trimmed first so they don't count as the last break, but inner
            // runs of spaces are not collapsed: "a  b" is cut at index 2 and gives "a ".
            string trimmed = s.Trim();
            int index = trimmed.LastIndexOf(" ");
            return index < 0 ? string.Empty : trimmed.Substring(0, index);
        }


    }
}
