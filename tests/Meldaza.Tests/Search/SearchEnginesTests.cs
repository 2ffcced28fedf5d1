using search_shared.SearchFullText;
using search_sharedSearch;

namespace Meldaza.Tests.Search
{
    public class SearchEnginesTests
    {
        /// <summary>
        /// The letter before the colon picks the document type, and the rest becomes the ID:
        /// "N:note1" gives NOTE and "note1". All three documents share one box.
        /// </summary>
        private static FullTextSearchEngine IndexedEngine()
        {
            var engine = new FullTextSearchEngine();
            var box = new List<MarkerLine> { new MarkerLine { TopLeftX = 1, TopLeftY = 2, BottomRightX = 3, BottomRightY = 4 } };
            engine.AddDocument("N:note1", new List<string> { "La photosynthèse des plantes vertes" }, box);
            engine.AddDocument("C:card2", new List<string> { "La révolution française de 1789" }, box);
            engine.AddDocument("F:deck3", new List<string> { "Théorème de Pythagore" }, box);
            engine.UpdateIndex();
            return engine;
        }

        [Fact]
        public void FullTextFindsAWordWithATypoAndItsBox()
        {
            // The query drops the accent and the 'h', yet still matches within the tolerance.
            var results = IndexedEngine().Search("photosyntese");

            var found = Assert.Single(results);
            Assert.Equal("note1", found.ID);
            Assert.Equal(DocumentsType.NOTE, found.DocumentType);
            Assert.Equal(3, Assert.Single(found.TagWords).Tags.Single().BottomRight.X);
        }

        [Fact]
        public void FullTextMissesWordsBeyondTheTolerance()
        {
            // No indexed word is close enough to this query.
            Assert.Empty(IndexedEngine().Search("chlorophylle"));
        }

        [Fact]
        public void SavedIndexLoadsAndSearchesAlike()
        {
            var stream = new MemoryStream();
            IndexedEngine().SaveIndex(stream);

            var loaded = new FullTextSearchEngine();
            // Loads from a new stream over the saved bytes, which starts at position 0. The
            // written stream is left at its end after saving.
            loaded.LoadIndex(new MemoryStream(stream.ToArray()));

            Assert.Equal(3, loaded.Count);
            // Two unaccented words match only the card's text.
            Assert.Equal("card2", Assert.Single(loaded.Search("revolution francaise")).ID);
        }

        [Fact]
        public void TitleSearchRanksTheCloserTitleFirst()
        {
            var searcher = new TitleSearcher();
            searcher.Add("far", "Cours de mathématiques appliquées");
            searcher.Add("close", "Maths");
            searcher.Add("other", "Histoire");

            // "Maths" ranks before the longer title. "Histoire" does not match and is left out.
            var ids = searcher.SearchNotesByTitle("math").Select(r => r._objectID).ToList();

            Assert.Equal(new[] { "close", "far" }, ids);
        }
    }
}
