using System;
using System.Globalization;
using System.Text;

namespace search_shared.String
{
  public static class StringAnalyser
  {
    /// <summary>
    /// Returns true for any character that is not an uppercase letter or a digit, including spaces.
    /// After FormD, an accented letter like "É" yields a mark, so it also returns true. An empty
    /// string returns false.
    /// </summary>
    public static bool ContainsNonRegularChars(this string text)
    {
      //From canonical decomposition to spacing combining accents
      string decomposition = text.Normalize(NormalizationForm.FormD);

      //We only keep the base passed by the spacing combining accent
      foreach (var c in decomposition)
      {
        var unicodeCategory = CharUnicodeInfo.GetUnicodeCategory(c);
        if (unicodeCategory != UnicodeCategory.UppercaseLetter &&
            unicodeCategory != UnicodeCategory.DecimalDigitNumber)
        {
          return true;
        }
      }

      return false;
    }
  }
}
