using System.Text;
using System.Globalization;
using System.Collections.Generic;

namespace Daldalix.DataModelsV2.Search.String
{
  /// <summary>
  /// Extension methods that normalise text for search matching, either by dropping accents or by
  /// turning non-letter characters into spaces.
  /// </summary>
  public static class StringConverter
  {
    /// <summary>
    /// Returns a casing string with no diacritics.
    /// </summary>
    /// <param name="text">The string where the diacritics must be removed</param>
    /// <returns></returns>
    public static string RemoveDiacritics(this string text)
    {
      //From canonical decomposition to spacing combining accents
      string decomposition = text.Normalize(NormalizationForm.FormD);
      StringBuilder output = new StringBuilder();

      //We only keep the base passed by the spacing combining accent
      foreach (char unicode in decomposition)
      {
        // FormD splits an accented letter into its base letter plus combining marks. Dropping the
        // marks keeps only the base, so "É" becomes "E".
        if (CharUnicodeInfo.GetUnicodeCategory(unicode) != UnicodeCategory.NonSpacingMark)
          output.Append(unicode);
      }

      //We compose the diacritics and the base passed
      text = output.ToString().Normalize(NormalizationForm.FormC);

      // Ligatures have no canonical decomposition, so the FormD pass leaves them untouched. They
      // are expanded here instead: "Æ" becomes "AE" and "ß" becomes "ss", which makes the result
      // longer than the input.
      return text.SplitLigatures();
    }

    /// <summary>
    /// Returns a string where ligatures have been splitted.
    /// </summary>
    /// <param name="text">The string where the ligatures must be splitted</param>
    /// <returns></returns>
    static string SplitLigatures(this string text)
    {
      StringBuilder SplittedLigatures = new StringBuilder();
      string splitString = string.Empty;

      foreach (char c in text)
      {
        // Characters missing from the map are copied as they are.
        if (ligatureMap.TryGetValue(c, out splitString))
          SplittedLigatures.Append(splitString);
        else
          SplittedLigatures.Append(c);
      }

      return SplittedLigatures.ToString();
    }

    /// <summary>
    /// Dictionary that defines how casing ligatures must be splitted
    /// </summary>
    static Dictionary<char, string> ligatureMap = new Dictionary<char, string>() {
        {'Ĳ', "IJ"},
        {'ĳ', "ij"},
        {'Œ', "OE"},
        {'œ', "oe"},
        {'Æ', "AE"},
        {'æ', "ae"},
        {'ß', "ss"},

        {'Ǆ', "DZ"},
        {'ǅ', "Dz"},
        {'ǆ', "dz"},
        {'Ǉ', "LJ"},
        {'ǈ', "Lj"},
        {'ǉ', "lj"},
        {'Ǌ', "NJ"},
        {'ǋ', "Nj"},
        {'ǌ', "nj"},
        {'Ǳ', "DZ"},
        {'ǲ', "Dz"},
        {'ǳ', "dz"}
    };


    /// <summary>
    /// Replace punctuations and other non-regular characters from a given string with spaces
    /// </summary>
    /// <param name="text">The string to convert</param>
    /// <returns></returns>
    public static string ConvertNonRegularChars(this string text)
    {
      StringBuilder output = new StringBuilder();

      //We replace all the non-regular characters
      foreach (var c in text)
      {
        var unicodeCategory = CharUnicodeInfo.GetUnicodeCategory(c);
        // Letters, digits, letter numbers and combining marks are kept. Anything else, whitespace
        // included, becomes exactly one space, so the output has the same length as the input and
        // character positions still line up.
        if (unicodeCategory != UnicodeCategory.UppercaseLetter &&
            unicodeCategory != UnicodeCategory.LowercaseLetter &&
            unicodeCategory != UnicodeCategory.DecimalDigitNumber &&
            unicodeCategory != UnicodeCategory.LetterNumber &&
            unicodeCategory != UnicodeCategory.NonSpacingMark &&
            unicodeCategory != UnicodeCategory.SpacingCombiningMark &&
            unicodeCategory != UnicodeCategory.TitlecaseLetter)
        {
          output.Append(' ');
        }
        else
        {
          output.Append(c);
        }
      }

      return output.ToString();
    }

    /// <summary>
    /// Returns a casing string with no diacritics and no non-regular characters
    /// </summary>
    /// <param name="text">The string to convert</param>
    /// <returns></returns>
    public static string RemoveDiacriticsAndConvertNonRegularChars(this string text)
    {
      //From canonical decomposition to spacing combining accents
      string decomposition = text.Normalize(NormalizationForm.FormD);
      StringBuilder output = new StringBuilder();

      //We only keep the base passed by the spacing combining accent
      foreach (var c in decomposition)
      {
        var unicodeCategory = CharUnicodeInfo.GetUnicodeCategory(c);
        // Only uppercase letters and decimal digits survive, so lowercase input turns into spaces
        // and callers must upper-case first. Marks are dropped outright rather than replaced by a
        // space.
        if (unicodeCategory == UnicodeCategory.UppercaseLetter ||
            unicodeCategory == UnicodeCategory.DecimalDigitNumber)
        {
          output.Append(c);
        }
        else if (unicodeCategory != UnicodeCategory.NonSpacingMark)
          output.Append(' ');
      }

      //We compose the diacritics and the base passed
      text = output.ToString().Normalize(NormalizationForm.FormC);

      return text;
    }
  }
}
