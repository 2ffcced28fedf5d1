using System.Text.Json.Nodes;
using Meldaza.Tests.App;
using Meldaza.Tests.Server;
using Meldaza.ViewModels;

namespace Meldaza.Tests.Search
{
    [Collection("server")]
    public class SearchJobTests
    {
        private readonly StandIn _server;

        public SearchJobTests(StandIn server) => _server = server;

        /// <summary>A scanned session as the scanner writes it: a note of one page.</summary>
        private static string ScannedNote()
        {
            var folder = Directory.CreateTempSubdirectory("meldaza-scan-").FullName;
            File.WriteAllBytes(Path.Combine(folder, "page1.png"), Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC"));
            var page = new JsonObject { ["page"] = new JsonObject { ["paperID"] = 1, ["paperName"] = "Note", ["pageID"] = 1, ["filename"] = "page1.png", ["width"] = 60, ["height"] = 80 } };
            var document = new JsonObject { ["document"] = new JsonObject
            {
                ["appID"] = 1, ["appName"] = "", ["category"] = "", ["color"] = "blue", ["colorID"] = 1,
                ["actionbox"] = false, ["overwrite"] = false, ["landscape"] = false, ["pages"] = new JsonArray(page),
            } };
            File.WriteAllText(Path.Combine(folder, "oxfordtags.json"), new JsonObject { ["IDSession"] = 0, ["session"] = new JsonArray(document) }.ToJsonString());
            return folder;
        }

        /// <summary>
        /// Job 23: a note scanned, then the main page's search: its title finds it, a word that is
        /// nowhere gives the empty result, the query is kept among the recent ones, and the result
        /// found opens the note.
        /// </summary>
        [Fact]
        public void A_scanned_note_is_found_by_title_and_opened_and_a_word_nowhere_finds_nothing()
        {
            using var app = new SignedInApp(_server, "search@example.org");
            app.Run(app.Vm<MainViewModel>().ScanCommand);
            app.Back();
            app.Device("scan", ScannedNote());
            app.CloseAllPopups();
            app.Run(app.Vm<MainViewModel>().SearchTappedCommand);
            var search = app.Vm<SearchViewModel>();

            search.SearchTerm = "zebracorn";
            app.Run(search.SearchCommand);
            Assert.True(search.ShouldEmptyListBeVisible);
            Assert.Empty(search.Items);

            search.SearchTerm = "Note";
            app.Run(search.SearchCommand);
            Assert.True(search.ShouldSearchResultBeVisible);
            var found = Assert.Single(search.Items);
            Assert.Contains(search.RecentSearchs, query => query.Title == "zebracorn");

            app.Run(found.TapCommand);
            Assert.Equal("Note", app.Vm<CardOrNoteDetailViewModel>().CurrentCardOrNote.Title);
            Assert.Empty(app.Errors);
        }
    }
}
