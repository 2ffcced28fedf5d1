/*
 * Compares words fuzzily. ComputeProximityScore gives a similarity from characters matched within
 * a window, transpositions and a shared-prefix boost. computePrefixRate scores a word that is a
 * strict prefix of another, and EditDistance is the Levenshtein distance over characters or over
 * string arrays. findClosestWordInList combines the first two to pick the best candidate and
 * classify how it matched.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace search_shared.SearchFullText
{
    
    public static class StringDistance
    {

        const float SCALING_FACTOR = 2f;
        /// <summary>
        /// Default cutoff below which proximity scores are discarded in findClosestWordInList.
        /// </summary>
        public const float MIN_DIST = 0.75f;
        /// <summary>
        /// Return the closestWord from the wordList that is the closest to the param word.
        /// </summary>
        /// <param name="word">The word to search</param>
        /// <param name="wordList">The list where the search will be done</param>
        /// <param name="recoType">Is the word found with edit or prefix method</param>
        /// <returns></returns>

        public static KeyValuePair<string, float> findClosestWordInList(string word, ref IEnumerable<string> wordList, out reco recoType, float minDistance = MIN_DIST)
        {

            string closestWord = string.Empty;
            float bestSimilarityRate = 0f;
            bool isFoundInExceptionalWordList = false;

            if (wordList == null)
            {
                throw new ArgumentNullException("wordList", "Looked up list cannot be null !");
            }
            if (word == null)
            {
                throw new ArgumentNullException("word", "Searched word cannot be null !");
            }

            // Ties keep the earlier word, because only a strictly higher rate replaces the best.
            // With no positive rate, the result is an empty word with rate 0 and NOTFOUND.
            foreach (string naiveWord in wordList)
            {
                bool isPrefixed = false;


                float proximityScore = ComputeProximityScore(word, naiveWord);
                float prefixRate = computePrefixRate(word, naiveWord);


                // Edit-style matches below minDistance are ignored.
                if (proximityScore < minDistance)
                {
                    proximityScore = 0;
                }
                if (prefixRate > 0)
                {
                    isPrefixed = true;
                }

                if (proximityScore > bestSimilarityRate || prefixRate > bestSimilarityRate)
                {
                    closestWord = naiveWord;
                    bestSimilarityRate = Math.Max(prefixRate, proximityScore);
                    // Flags a match that came from a prefix or a near-exact proximity; this flag
                    // drives the PREFIX classification below.
                    isFoundInExceptionalWordList = isPrefixed || proximityScore > .99;
                }


 
            }

            recoType = reco.NOTFOUND;

            // PERFECT takes precedence over PREFIX, and PREFIX applies only when the best
            // candidate was flagged above; otherwise a positive rate means EDIT.
            if (bestSimilarityRate > .99)
            {
                recoType = reco.PERFECT;
            }
            else if (isFoundInExceptionalWordList) {

                recoType = reco.PREFIX;

            }
            else if (bestSimilarityRate > 0)
            {
                recoType = reco.EDIT;
            }


            return new KeyValuePair<string, float>(closestWord, bestSimilarityRate);
        }


        /// <summary>
        /// m[i, j] holds the distance between the first i characters of s1 and the first j
        /// characters of s2, with insertion, deletion and substitution each costing 1: "kitten" vs
        /// "sitting" gives 3.
        /// </summary>
        public static int EditDistance(string s1, string s2)
        {

            int lenS1 = s1.Length + 1;
            int lenS2 = s2.Length + 1;

            int[,] m = new int[lenS1, lenS2];

            for (int i = 0; i < lenS1; i++)
                m[i, 0] = i;

            for (int j = 0; j < lenS2; j++)
                m[0, j] = j;

            for (int i = 1; i < lenS1; i++)
            {
                for (int j = 1; j < lenS2; j++)
                {
                    int cost = (s1[i - 1] == s2[j - 1]) ? 0 : 1;
                    m[i, j] = Math.Min(Math.Min(m[i, j - 1] + 1, m[i - 1, j] + 1), m[i - 1, j - 1] + cost);
                }
            }
            return m[lenS1 - 1, lenS2 - 1];
        }

        /// <summary>
        /// Builds the same table over whole strings as units, so it counts word insertions,
        /// deletions and substitutions: ["a","b","c"] vs ["a","c"] gives 1.
        /// </summary>
        public static int EditDistance(string[] s1, string[] s2)
        {

            int lenS1 = s1.Length + 1;
            int lenS2 = s2.Length + 1;

            int[,] m = new int[lenS1, lenS2];

            for (int i = 0; i < lenS1; i++)
                m[i, 0] = i;

            for (int j = 0; j < lenS2; j++)
                m[0, j] = j;

            for (int i = 1; i < lenS1; i++)
            {
                for (int j = 1; j < lenS2; j++)
                {
                    int cost = (s1[i - 1] == s2[j - 1]) ? 0 : 1;
                    m[i, j] = Math.Min(Math.Min(m[i, j - 1] + 1, m[i - 1, j] + 1), m[i - 1, j - 1] + cost);
                }
            }
            return m[lenS1 - 1, lenS2 - 1];
        }

        /// <summary>
        /// Computes a base similarity (m/|s1| + m/|s2| − t/m) / 2 from m window-matched characters
        /// and t halved transpositions, then adds p·(1 − base)², where p = (1 + common prefix /
        /// longer length) / 2. Example: for "test" vs "text", m = 3, t = 0 and base = 0.75; the
        /// common prefix of 2 gives p = 0.75, for a total of about 0.797, just below the search
        /// default of 0.8. Identical strings give 1, and an empty string gives 0.
        /// </summary>
        public static float ComputeProximityScore(string str1, string str2)
        {

            double distance = 0;
            int matches = 0;
            int transpositions = 0;

            if(str1 == null || str2 == null)
            {
                throw new ArgumentNullException("str1 or str2", "None of the compared string should be null!");
            }

            int str1_len = str1.Length;
            int str2_len = str2.Length;


            if (str1_len <= 0 || str2_len <= 0)
            {
                return 0;
            }

            int[] s1_matches = new int[str1_len];
            int[] s2_matches = new int[str2_len];

            // The match window radius is half the longer length minus one, never negative; for two
            // 4-letter words it is 1.
            int max_length = Math.Max(0, (Math.Max(str1_len, str2_len) / 2) - 1
        );

            for (int i = 0; i < str1_len; i++)
            {
                
                int _min = Math.Max(i - max_length, 0);
                int _max = Math.Min(i + max_length + 1, str2_len);

                for(int j = _min; j < _max; j++)
                {
                    // Each character of str2 can be matched only once, and the first free match in
                    // the window is taken.
                    if (str1[i] == str2[j] && s2_matches[j] == 0)
                    {
                        s1_matches[i] = 1;
                        s2_matches[j] = 1;
                        matches++;
                        break;
                    }
                }       
            }

            if (matches == 0)
            {
                return 0;
            }

            int l = 0;


            // Walks the matched characters of both strings in order and counts positions where
            // they differ. Each swapped pair is counted twice, hence the halving below.
            for (int i = 0; i < str1_len; i++)
            {
                if (s1_matches[i] == 1)
                {
                    int j;
                    for (j = l; j < str2_len; j++)
                    {
                        if (s2_matches[j] == 1)
                        {
                            l = j + 1;
                            break;
                        }
                    }

                    if (str1[i] != str2[j])
                    {
                        transpositions++;
                    }
                }
            }

            transpositions /= 2;

            distance = ((float)matches / (float)str1_len + (float)matches / (float)str2_len -
                (float)transpositions / (float)matches) / 2;

            float prefix = 0;
            for (int i = 0; i < Math.Min(str1_len, str2_len); i++)
            {
                if (str1[i] != str2[i])
                    break;
                prefix++;
            }

            prefix = (1 + prefix / Math.Max(str1_len, str2_len)) / 2;




            // This equals p·(1 − base)², so the boost shrinks as the base similarity approaches 1.
            distance += Math.Pow(Math.Sqrt(prefix) * (1 - distance), 2);

            s1_matches = null;
            s2_matches = null;



            return (float)distance;
        }

        /// <summary>
        /// Nonzero only when str1 is a strict prefix of str2, giving (1 + |str1| / |str2|) / 2:
        /// "cat" vs "category" gives 0.6875, and equal strings give 0.
        /// </summary>
        public static float computePrefixRate(string str1, string str2)
        {

           

            float prefix = 0;

            if (str1.Length < str2.Length && str1 == str2.Substring(0, str1.Length))
            {
                prefix = (1 + (float)str1.Length / (float)str2.Length) / 2 ;
            }

            return prefix;
        }

        /// <summary>
        /// Records how findClosestWordInList matched: not at all, near-exactly, by prefix, or by
        /// fuzzy proximity.
        /// </summary>
        public enum reco
        {
            NOTFOUND,
            PERFECT,
            PREFIX,
            EDIT
        }
    }
}
