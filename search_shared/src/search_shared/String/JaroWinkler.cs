using System;
using System.Collections.Generic;

namespace search_shared.String
{
  public static class JaroWinkler
  {
    /// <summary>
    /// Exponent applied to the common-prefix bonus in computeProximityScore.
    /// </summary>
    private const float SCALING_FACTOR = 2f;
    /// <summary>
    /// Proximity scores below this value are treated as no match.
    /// </summary>
    public const float MIN_DIST = 0.74f;

    public enum reco
    {
      NOTFOUND,
      PERFECT,
      PREFIX,
      EDIT
    }

    /// <summary>
    /// Returns the found word with the shortest Jaro distance from the searched word
    /// </summary>
    /// <param name="word">The searched word</param>
    /// <param name="wordList">List of all the word in which we must find the closest one</param>
    /// <returns></returns>
    public static KeyValuePair<string, float> findClosestWordInList(string word, ref IEnumerable<string> wordList, out reco recoType,  float minDistance = MIN_DIST)
    {
      string closestWord = string.Empty;
      float score = 0;
      bool prefixMatch = false;

      //Exceptions
      if (wordList == null)
        throw new ArgumentNullException("wordList", "Looked up list cannot be null !");
      else if (word == null)
        throw new ArgumentNullException("word", "Searched word cannot be null !");
      //\Exceptions

      //For each word of the looked up list
      foreach (var item in wordList)
      {
        bool prefixMatched = false;

        // A score below the minimum is zeroed, but the prefix rate still competes on its own. A
        // nonzero prefix rate is always above 0.5.
        float score_i = computeProximityScore(word, item);
        float prefixScore = JaroWinkler.computePrefixRate(word, item);
        if (score_i < minDistance)
          score_i = 0;

        if (prefixScore > 0)
          prefixMatched = true;

        //If the distance between the compared word is shortest than the current one, we store it as the new best match
        if (score_i > score || prefixScore > score)
        {
          closestWord = item;
          score = Math.Max(prefixScore, score_i);
          prefixMatch = prefixMatched || score_i > 0.99;
        }
      }

      // An empty list, or no candidate above 0, returns NOTFOUND with an empty word and a score of
      // 0.
      recoType = reco.NOTFOUND;
      if (score > 0.99)
      {
        recoType = reco.PERFECT;
      }
      else if (prefixMatch)
      {
        recoType = reco.PREFIX;
      }
      else
      {
        if (score > 0)
        {
          recoType = reco.EDIT;
        }
      }

      return new KeyValuePair<string, float>(closestWord, score);
    }


    /// <summary>
    /// Returns a score that represents the proximity between the two given words
    /// </summary>
    /// <param name="str1">First word</param>
    /// <param name="str2">Second word</param>
    /// <returns></returns>
    public static float computeProximityScore(string str1, string str2)
    {
      double distance = 0;
      int hit = 0;
      int transposition = 0;

      //Exceptions
      if (str1 == null || str2 == null)
        throw new ArgumentNullException("str1 or str2", "None of the compared string should be null!");
      //\Exceptions

      int l1 = str1.Length;
      int l2 = str2.Length;

      //If one of the word is '', then there is no convergence
      if (l1 <= 0 || l2 <= 0)
        return 0;

      int[] m1 = new int[l1];
      int[] m2 = new int[l2];

      //Matrix check
      int max = Math.Max(0, Math.Max(l1, l2) / 2 - 1);

      //We take n letters of the first word and we check if it is in the second word
      //+----+---------+
      //| a  | a n d   |       letters of the searched word
      //+----+---------+
      //| a n d       |       we check if the letter is in the looked up word
      //+-------------+
      for (int i = 0; i < l1; i++)
      {
        // The search window runs max positions either side of i. With lengths 4 and 6, max is 2.
        int inf = Math.Max(i - max, 0);
        int sup = Math.Min(i + max + 1, l2);

        for (int y = inf; y < sup; y++)
        {
            
          // Each character of str2 is matched at most once, and the first free match inside the
          // window is taken.
          if (str1[i] == str2[y] && m2[y] == 0)
          {
            m1[i] = 1;
            m2[y] = 1;
            hit++;
            break;
          }
        }
      }

      //If there is no shared compared hit between both strings, then there is no convergence
      if (hit == 0)
        return 0;


      //Permutation check of the current hit
      //+----+---------+
      //| a  | a n d   |       letters of the searched word
      //+----+---------+
      //| d n a       |       we check if the letter position is allocated different in the looked up word
      //+-------------+
      int k = 0;

      for (int i = 0; i < l1; i++)
      {
        if (m1[i] == 1)
        {
          // k walks the matched characters of str2 in order. Both strings have the same number of
          // matches, so k stays in range.
          while (m2[k] == 0)
          {
            k++;
          }

          if (str1[i] != str2[k])
          {
            transposition++;
          }

          k++;
        }
      }

      // Each swapped pair is counted from both sides, so the count is halved with integer
      // division.
      transposition /= 2;

      //We compute the proximity score : 
      // dJaro = 0, if m = 0
      // d = 1/2 * [m/|s1| + m/|s2| - t/m]
      distance = ((hit / (float)l1) + (hit / (float)l2) - (transposition / (float)hit)) / 2.0f;


      //If some beginning letters are identical, we give a little more importance to the score
      //Beware to old english words....
      float quickmatch = 0;
      for (int i = 0; i < Math.Min(l1, l2); i++)
      {
        if (str1[i] != str2[i])
          break;

        quickmatch++;
      }

      // quickmatch lies between 0.5 and 1, based on the common prefix length over the longer
      // length. The bonus equals quickmatch × (1 − distance)², so 0.8 with quickmatch 0.75 becomes
      // 0.83. Identical strings score exactly 1.
      quickmatch = (1.0f + quickmatch / Math.Max(l1, l2)) / 2f;
      distance += Math.Pow(Math.Sqrt(quickmatch) * (1 - distance), SCALING_FACTOR);

      m1 = null;
      m2 = null;

      return (float)distance;
    }

    /// <summary>
    /// Returns an additionnal proximity score if a word is the prefix of another word
    /// </summary>
    /// <param name="str1">The string to compare as prefix</param>
    /// <param name="str2">The string where we check the prefix</param>
    /// <returns></returns>
    public static float computePrefixRate(string str1, string str2)
    {
      float prefixRate = 0;

      // Only strict prefixes count, compared by ordinal and case-sensitively. Equal strings get 0
      // here. "CAR" in "CARTS" gives (1 + 3/5) / 2 = 0.8.
      if(str1.Length < str2.Length)
      if(str1 == str2.Substring(0, str1.Length))
      {
        //We compute the prefix rate
        prefixRate = (1f + ((float)str1.Length / str2.Length)) / 2f;
      }

      return prefixRate;
    }
  }
}
