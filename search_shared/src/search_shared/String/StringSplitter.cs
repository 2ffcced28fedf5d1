using search_shared.SearchFullText;
using System;
using System.Collections.Generic;
using System.Linq;

namespace search_shared.String
{
  public static class StringSplitter
  {
    /// <summary>
    /// Normalize and split a string into words
    /// </summary>
    /// <param name="sentence">The string to split</param>
    /// <param name="minLength">Accepted minimum length for each word</param>
    /// <returns></returns>
    public static string[] SplitAndNormalize(this string sentence, int minLength = 1)
    {
      //Normalization
      sentence = sentence.ToUpper();
      sentence = sentence.RemoveDiacritics();
      // Punctuation is turned into spaces here, so the split below separates words at it.
      sentence = sentence.ConvertNonRegularChars();
      //\Normalization

      return sentence.Split(new char[] { ' ' },
                            StringSplitOptions.RemoveEmptyEntries)
                     .Where(s => s.Length >= minLength).ToArray();
    }

    /// <summary>
    /// Remove redundant words in an array of words
    /// </summary>
    /// <param name="words">An array of words</param>
    /// <returns></returns>
    public static string[] FilterDuplicates(this string[] words)
    {
      // Keeps the first occurrence of each word in input order. Contains makes this quadratic in
      // the word count.
      List<string> deduplicatedWords = new List<string>();

      //We deduplicate all the words of the query
      foreach (string word in words)
      {
        if (!deduplicatedWords.Contains(word))
          deduplicatedWords.Add(word);
      }

      return deduplicatedWords.ToArray();
    }

    /// <summary>
    /// For wordmarking, in order to split and locate words in a given sentence
    /// </summary>
    /// <param name="sentence">The sentence to split</param>
    /// <returns></returns>
    public static List<KeyValuePair<string, int>> SplitAndLocate(this string sentence)
    {
      List<KeyValuePair<string, int>> splittedLocatedSentence = new List<KeyValuePair<string, int>>();
      int pos = 0;

      //For the highlighting purpose, we must be able to locate a word in the text once it has been splitted
      string[] splittedSentence = sentence.Split(new[] { ' ' });
      

      foreach (string word in splittedSentence)
      {
        // Consecutive spaces give empty entries, but pos still advances by one per separator, so
        // it stays an index into the original sentence. "a  bc" gives ("a", 0) and ("bc", 3).
        if (word != string.Empty)
        {
          //We store the location of the word
          splittedLocatedSentence.Add(new KeyValuePair<string, int>(word, pos));
          pos += word.Length;
        }

        //Preventing empty space lost
        pos++;
      }

      return splittedLocatedSentence;
    }

    /// <summary>
    /// For markers, in order to extract keywords, the lists must be first normalized, then splitted.
    /// </summary>
    /// <param name="sentence">The sentence to normalize and split</param>
    /// <param name="minLength">Accepted minimum length for each word</param>
    /// <returns></returns>
    public static string[] ExtractNormalizedWords(this string sentence, int minLength = 3)
    {
      //Split
      string[] splittedWords = sentence.SplitAndNormalize(minLength);

      //We remove duplicates
      SortedSet<string> uniqueWords = new SortedSet<string>();

      // The result is sorted by the default string comparer, not kept in input order.
      foreach (string word in splittedWords)
      {
        if (!uniqueWords.Contains(word))
          uniqueWords.Add(word);
      }

      return uniqueWords.ToArray();
    }

    /// <summary>
    /// For localization purpose. We normalize and split the input text into localized words in order to perform the search.
    /// </summary>
    /// <param name="sentence">Input sentence</param>
    /// <returns>A list that holds all the localized words of the sentence</returns>
    public static List<KeyValuePair<string, List<int>>> SplitLocateAndNormalize(this string sentence)
    {
      List<KeyValuePair<string, List<int>>> locaWords = new List<KeyValuePair<string, List<int>>>();

      //Normalization
      sentence = sentence.ConvertNonRegularChars();
      //\Normalization

      //Split && Identification of position
      //+--------------+
      //| Sentence     |
      //+--------------+
      //
      //+--------------+
      //| S e n t e n c|e   split chars
      //+--------------+
      //| Now we store |        only the words
      //+--------------+

      //For the search engine & the highlighting purpose, we must be able to locate a word in the text once it has been splitted
      int sentencePos = 0;
      // ConvertNonRegularChars keeps the string length, so positions found here match the original
      // sentence. Accents are removed and case is raised per word afterwards. "l'été" gives "L" at
      // (0, 1) and "ETE" at (2, 3). The stored length is that of the original word, not of the
      // normalized key.
      foreach (var word in sentence.Split(new[] { ' ' }))
      {
        if (word != string.Empty)
        {
          int nextWordPos = sentencePos + word.Length;

          //We set the location of the given search (begins at i and spanned on n characters)
          List<int> wordlocalization = new List<int>() { sentencePos, word.Length };

          locaWords.Add(new KeyValuePair<string, List<int>>(word.RemoveDiacritics().ToUpper(), wordlocalization));
          sentencePos = nextWordPos;
        }

        //Preventing empty space lost
        sentencePos++;
      }

      return locaWords;
    }

    /// <summary>
    /// Extract all unique normalized words from a list of words
    /// </summary>
    /// <param name="locaWords">Word list to eliminate the duplicates</param>
    /// <returns>A dictionary of unique and normalized words</returns>
    public static Dictionary<string, List<int>> ExtractNormalizedLocalizedWords(this List<KeyValuePair<string, List<int>>> locaWords)
    {
      Dictionary<string, List<int>> uniqueLocaWords = new Dictionary<string, List<int>>();
      foreach (KeyValuePair<string, List<int>> i in locaWords)
      {
        // The list of the first occurrence is reused and extended, so the caller's input entry is
        // modified too. Its contents are flat (start, length) pairs.
        if (!uniqueLocaWords.ContainsKey(i.Key))
        {
          //VIEW :
          // [Key](Key) | [Vector] { i, length ; j,length ; ...]
          uniqueLocaWords.Add(i.Key, i.Value);
        }
        else
        {
          //We add a new spot where the keyword can be found if the keyword has already been added
          uniqueLocaWords[i.Key].AddRange(i.Value);
        }
      }

      return uniqueLocaWords;
    }
  }
}
