using System.Text.Json.Nodes;
using Meldaza.Tests.App;
using Meldaza.Tests.Server;
using Meldaza.ViewModels;
using SkiaSharp;

namespace Meldaza.Tests.Search
{
    [Collection("server")]
    public class SearchJobTests
    {
        private readonly StandIn _server;

        public SearchJobTests(StandIn server) => _server = server;

        /// <summary>
        /// A scanned session as the scanner writes it: two notes of one page, each with the title
        /// written on the page and the words read of it (the OCR of the title); the second one's
        /// words are read too badly (mean score under 85) for its title to be kept.
        /// </summary>
        private static string ScannedNotes()
        {
            var folder = Directory.CreateTempSubdirectory("meldaza-scan-").FullName;
            File.WriteAllBytes(Path.Combine(folder, "page1.png"), Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC"));
            JsonObject Word(string word, int score) => new JsonObject { ["ocrWord"] = new JsonObject { ["word"] = word, ["score"] = score, ["line"] = 1 } };
            JsonObject Document(string title, int score) => new JsonObject { ["document"] = new JsonObject
            {
                ["appID"] = 1, ["appName"] = "", ["category"] = "", ["color"] = "blue", ["colorID"] = 1,
                ["actionbox"] = false, ["overwrite"] = false, ["landscape"] = false,
                ["title"] = title, ["titleID"] = 999, ["ocrTitle"] = new JsonArray(Word(title.Split(' ')[0], score), Word(title.Split(' ')[1], score)),
                ["pages"] = new JsonArray(new JsonObject { ["page"] = new JsonObject { ["paperID"] = 1, ["paperName"] = "Note", ["pageID"] = 1, ["filename"] = "page1.png", ["width"] = 60, ["height"] = 80 } }),
            } };
            File.WriteAllText(Path.Combine(folder, "oxfordtags.json"), new JsonObject { ["IDSession"] = 0, ["session"] = new JsonArray(Document("Photosynthesis lesson", 90), Document("Photosynthesis homework", 60)) }.ToJsonString());
            return folder;
        }

        /// <summary>
        /// Notes scanned, then the main page's search: a word of the title read on the page
        /// finds that note (not the one whose title was read too badly), a word that is nowhere
        /// gives the empty result, the query is kept among the recent ones, and the result found
        /// opens the note.
        /// </summary>
        [Fact]
        public void A_scanned_note_is_found_by_title_and_opened_and_a_word_nowhere_finds_nothing()
        {
            using var app = new SignedInApp(_server, "search@example.org");
            app.Run(app.Vm<MainViewModel>().ScanCommand);
            app.Back();
            app.Device("scan", ScannedNotes());
            app.CloseAllPopups();
            app.Run(app.Vm<MainViewModel>().SearchTappedCommand);
            var search = app.Vm<SearchViewModel>();

            search.SearchTerm = "zebracorn";
            app.Run(search.SearchCommand);
            Assert.True(search.ShouldEmptyListBeVisible);
            Assert.Empty(search.Items);

            search.SearchTerm = "photosynthesis";
            app.Run(search.SearchCommand);
            Assert.True(search.ShouldSearchResultBeVisible);
            Assert.Single(search.Items);
            Assert.Contains(search.RecentSearchs, query => query.Title == "zebracorn");

            // The day before the scan picked on the date page: nothing; the filter taken off: found
            app.Run(search.CalendarCommand);
            var dates = app.Vm<DateSelectionViewModel>();
            dates.SelectedRange = new Syncfusion.SfCalendar.XForms.SelectionRange(DateTime.Today.AddDays(-1), null);
            app.Run(dates.ApplyDateCommand);
            Assert.True(search.AreDatesVisible);
            Assert.Empty(search.Items);
            app.Run(search.DeleteDateFilterCommand);
            var found = Assert.Single(search.Items);

            app.Run(found.TapCommand);
            Assert.Equal("Photosynthesis lesson", app.Vm<CardOrNoteDetailViewModel>().CurrentCardOrNote.Title);
            Assert.Empty(app.Errors);
        }

        /// <summary>A page image of one line of text.</summary>
        private static byte[] PageImage(string text)
        {
            using var surface = SKSurface.Create(new SKImageInfo(900, 300));
            surface.Canvas.Clear(SKColors.White);
            using var font = new SKFont(SKTypeface.FromFamilyName("DejaVu Sans"), 48);
            using var ink = new SKPaint { Color = SKColors.Black };
            surface.Canvas.DrawText(text, 40, 160, font, ink);
            return surface.Snapshot().Encode(SKEncodedImageFormat.Png, 100).ToArray();
        }

        /// <summary>
        /// A note scanned with a page showing words its title lacks; once the main page's
        /// sync has sent the page up, the server reads it into the user's corpus, the search page's
        /// sync brings that down, and a word of the page finds the note and opens it; a word on no
        /// page finds nothing.
        /// </summary>
        [Fact]
        public void A_word_on_a_scanned_page_finds_its_note_once_the_page_has_gone_up()
        {
            using var app = new SignedInApp(_server, "s28-pages@example.com");
            app.ScanNote("Note", image: PageImage("photosynthesis in green leaves"));
            // Back on the main page, its sync sends the page up; the search page opened again syncs the corpus.
            app.Run(app.Vm<MainViewModel>().SearchTappedCommand);
            app.Back();
            app.Run(app.Vm<MainViewModel>().SearchTappedCommand);
            var search = app.Vm<SearchViewModel>();

            search.SearchTerm = "zebracorn";
            app.Run(search.SearchCommand);
            Assert.Empty(search.Items);

            // A word given twice is looked for once
            search.SearchTerm = "leaves leaves";
            app.Run(search.SearchCommand);
            Assert.Single(search.Items);

            search.SearchTerm = "leaves";
            app.Run(search.SearchCommand);
            app.Run(Assert.Single(search.Items).TapCommand);
            Assert.Equal("Note", app.Vm<CardOrNoteDetailViewModel>().CurrentCardOrNote.Title);
            Assert.Empty(app.Errors);
        }
    }
}
