/*
 * Data types shared by indexing and search: per-token posting info, line rectangles (MarkerLine)
 * with binary read and write, highlight geometry, and the result classes. The SearchResult
 * constructor turns a document's RecordSearch into FoundTagWords and KeyWords. FoundTagWords are
 * the matched index tokens with their highlights and a color from their score, and there is one
 * KeyWord per query token. It then computes the overall score and takes its color from the best
 * keyword. FoundTagWords, KeyWord and SearchResult all sort by descending Score.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace search_shared.SearchFullText
{

    /// <summary>
    /// Posting for one token in one document; Index.AddDocument replaces TF in place after
    /// construction.
    /// </summary>
    public class IndexTokenInfo
    {
        public float TF { get; set; }
        public IList<int> MarkersID { get; set; }
        


        public IndexTokenInfo(float tf, IList<int> markersID)
        {
            TF = tf;
            MarkersID = markersID;
        }

    }

    /// <summary>
    /// Rectangle of one text line, given by its top-left and bottom-right corners.
    /// </summary>
    public class MarkerLine
    {
        public float TopLeftX { get; set; }
        public float TopLeftY { get; set; }
        public float BottomRightX { get; set; }
        public float BottomRightY { get; set; }


        /// <summary>
        /// Writes 16 bytes as four little-endian floats; ReadBinary must read them back in the same
        /// order.
        /// </summary>
        public void WriteBinary(BinaryWriter writer) 
        {
            
            writer.Write(TopLeftX);
            writer.Write(TopLeftY);
            writer.Write(BottomRightX);
            writer.Write(BottomRightY);
        }

        public void ReadBinary(BinaryReader reader) 
        {
            TopLeftX = reader.ReadSingle();
            TopLeftY = reader.ReadSingle();
            BottomRightX = reader.ReadSingle();
            BottomRightY = reader.ReadSingle();
        }
}

    public class PointH
    {
        public float X { get; set; }
        public float Y { get; set; }

        public PointH(float X, float Y)
        {
            this.X = X;
            this.Y = Y;
        }

    }

    public class Hightlight
    {
        public PointH TopLeft { get; set; }
        public PointH BottomRight { get; set; }
    }

    public class FoundTagWords : IComparable
    {

        public  IList<Hightlight> Tags { get; set; }
        public float Score { get; set; }
        public string Name { get; set; }

        public Color Color { get; set; }

        /// <summary>
        /// The comparison is negated so that List.Sort puts the highest Score first.
        /// </summary>
        public int CompareTo(object x)
        {
            FoundTagWords k = (FoundTagWords)x;
            return -1 * Score.CompareTo(k.Score);
        }


    }

    public class KeyWord : IComparable
    {

        public string Name { get; set; }

        public float Score { get; set; }

        public Color Color { get; set; }

        public int CompareTo(object x)
        {
            KeyWord k = (KeyWord)x;
            return -1 * Score.CompareTo(k.Score);
        }
    }

    public class SearchResult : IComparable
    {
        public string ID { get; set; }
        public DocumentsType DocumentType { get; set; }
        public float Score { get; set; }

        public List<KeyWord> KeyWords { get; set; }

        public List<FoundTagWords> TagWords { get; set; }
        
        
       
        public IList<string> QueryKeyWords { get; set; }
       
        public Color Color { get; set; }

        public SearchResult()
        {
            
        }

        /// <summary>
        /// The first character of ID selects the document type, with unknown characters defaulting
        /// to NOTE, and the first two characters are dropped from the stored ID. An ID shorter than
        /// two characters throws.
        /// </summary>
        public SearchResult(string ID, RecordSearch record, IList<string> queryKeyWords)
        {
            this.ID = ID.Substring(2);

            this.QueryKeyWords = queryKeyWords;

            switch (ID[0])
            {
                case 'C':
                    DocumentType = DocumentsType.CARD;
                    break;
                case 'F':
                    DocumentType = DocumentsType.FLASHCARD;
                    break;
                case 'M':
                    DocumentType = DocumentsType.MEMO;
                    break;
                case 'B':
                    DocumentType = DocumentsType.BOOKPAGE;
                    break;
                case 'N':
                    DocumentType = DocumentsType.NOTE;
                    break;
                default:
                    DocumentType = DocumentsType.NOTE;
                    break;

            }

            

            KeyWords = new List<KeyWord>();
            TagWords = new List<FoundTagWords>();
            Score = 1;

            

            // record.tokens maps query token → matched index token → match score.
            foreach(KeyValuePair<string, IDictionary<string, float>> entry in record.tokens) 
            {
                KeyWord kw = new KeyWord()
                {
                    Name = entry.Key,
                    Score = 0,
                    Color = Color.RED,
                };

                foreach (KeyValuePair<string, float> token in entry.Value) 
                {

                    // The color bands are: above 0.66 GREEN, above 0.33 up to 0.66 BLUE, otherwise
                    // RED.
                    TagWords.Add(new FoundTagWords()
                    {
                        Tags = record.markers[token.Key].Select(i => new Hightlight()
                        {
                            TopLeft = new PointH(i.TopLeftX, i.TopLeftY),
                            BottomRight =  new PointH(i.BottomRightX, i.BottomRightY)
                        }).ToList(),
                        Score = token.Value,
                        Name = token.Key,
                        Color = token.Value > .66f ? Color.GREEN : token.Value > .33f && token.Value <= .66f ? Color.BLUE : Color.RED
                    }
                    );
                }

                // TagWords keeps growing across query tokens, so each keyword's color and score,
                // and the overall Score, come from all tags collected so far. Sorting first puts
                // the highest-scored tag at index 0.
                TagWords.Sort();

                this.Score = ComputeScoreResult(TagWords);
                ComputeScoreKeyWord(kw, TagWords);

                KeyWords.Add(kw);

            }

            // After the descending sort, KeyWords[0] is the best keyword and sets the result's
            // color.
            KeyWords.Sort();

            this.Color = KeyWords[0].Color;
            
        }

        /// <summary>
        /// The keyword color comes from the best tag. Its score is the sum of squared tag scores,
        /// one term per highlight, divided by the same count of squared band maxima, then mapped
        /// into the band. Example: GREEN with one tag at 0.9 and two highlights gives 1.62 / 2 =
        /// 0.81, so 0.33 × 0.81 + 0.67 ≈ 0.937.
        /// </summary>
        private void ComputeScoreKeyWord(KeyWord keyWord, List<FoundTagWords> tagWords)
        {

            keyWord.Color = GetColor(tagWords[0].Score);

            float scoreToGetScoreKW = 0;

            float perfectScore = 0;

            float[] boundScoreMap = GetBoundColor(keyWord.Color);

            foreach (FoundTagWords tag in tagWords)
            {
                for (int i = 0; i < tag.Tags.Count; i++)
                {
                    scoreToGetScoreKW += (float)Math.Pow(tag.Score, 2);
                    perfectScore += (float)Math.Pow(boundScoreMap[1], 2);

                }

            }

            keyWord.Score = BoundScore(scoreToGetScoreKW, perfectScore, boundScoreMap);

        }


        /// <summary>
        /// Sums (coefficient × score)² once per highlight, with coefficients 1, 0.1 and 0.01 for
        /// GREEN, BLUE and RED, so green matches dominate. Example: a 0.9 tag with three highlights
        /// adds 2.43, while a 0.5 tag with one highlight adds 0.0025.
        /// </summary>
        private float ComputeScoreResult(List<FoundTagWords> tags)
        {
            
            float score = 0;

          
            for (int i = 0; i < tags.Count; i++)
            {
                

                float coefScore = tags[i].Score > .66f ? 1 : tags[i].Score > .33f && tags[i].Score <= .66f ? .1f : .01f;

                for (int j = 0; j < tags[i].Tags.Count; j++)
                {

                    score += (float)Math.Pow(coefScore * tags[i].Score, 2);
                }

            }

            return score;
        }

        /// <summary>
        /// Linear map of score/perfectScore from [0, 1] onto [bounds[0], bounds[1]].
        /// </summary>
        private float BoundScore(float score, float perfectScore, float[] bounds)
        {
            return ((bounds[1] - bounds[0])) * (score / perfectScore) + bounds[0];
        }

        private float[] GetBoundColor(Color color)
        {
            float minBound = color == Color.GREEN ? .67f : color == Color.BLUE ? .34f : 0f;
            float maxBound = color == Color.GREEN ? 1f : color == Color.BLUE ? .66f : .33f;

            return  new float[]{ minBound, maxBound};
        }

        /// <summary>
        /// Uses the same coefficients as ComputeScoreResult.
        /// </summary>
        private float GetCoefficientColor(Color color)
        {
            return color == Color.GREEN ? 1 : color == Color.BLUE ? .1f : .01f;
        }

        /// <summary>
        /// Uses the same thresholds as the TagWords colors in the constructor.
        /// </summary>
        private Color GetColor(float score) {

           return score > .66f ? Color.GREEN : (score > .33f && score <= .66f) ? Color.BLUE : Color.RED;
        }

        public int CompareTo(object x)
        {
            SearchResult k = (SearchResult)x;
            return -1 * Score.CompareTo(k.Score);
        }

    }
}
