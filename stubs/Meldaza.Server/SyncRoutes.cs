// Stand-in for the app's back end, which cannot be had: the APIs of the sync, all called with the
// signed-in user's token. Data (v1): per table, the change markers and items changed strictly
// after a date (deletions kept as tombstones), oldest first, and add / update / delete answered
// with the server's marker; the news per locale. Blob tokens (v2): SAS URLs of azurite containers,
// one per user and kind. Extension (v4): default folders by colour and the user's profile.
using System.Globalization;
using System.Text.Json.Nodes;
using static Meldaza.Server.Answer;

namespace Meldaza.Server
{
    public record SharingZipDTO(string ZipId, string FromContactId, int TableType);
    public record ColorFolderDTO(int? Color, string Title);

    public static class SyncRoutes
    {
        private static readonly HashSet<string> DataTables = new()
        {
            "Agenda", "Alert", "Appointment", "CalendarPage", "CardFolder", "CardPage", "Card", "DeviceSetting", "FlashCardFolder", "FlashCardPage",
            "FlashCard", "MemoPage", "NoteEvent", "NoteFolder", "NotePage", "Note", "Notification", "OCRPage", "SharingDocument",
        };

        private static object Marker(string id, Row row) => new { id, creationDate = row.CreationDate, lastUpdatedDate = row.LastUpdatedDate, deleted = row.Deleted };

        /// <summary>The rows changed strictly after lastUpdate (to the second) plus milSeconds,
        /// oldest first, range of them from index.</summary>
        private static IEnumerable<KeyValuePair<string, Row>> After(IEnumerable<KeyValuePair<string, Row>> rows, string lastUpdate, int? milSeconds, int? index, int? range)
        {
            if (!string.IsNullOrEmpty(lastUpdate))
            {
                var since = DateTimeOffset.Parse(lastUpdate, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal).AddMilliseconds(milSeconds ?? 0);
                rows = rows.Where(p => p.Value.LastUpdatedDate > since);
            }
            rows = rows.OrderBy(p => p.Value.LastUpdatedDate).Skip(Math.Max(index ?? 0, 0));
            return range.HasValue ? rows.Take(Math.Max(range.Value, 0)) : rows;
        }

        private static readonly System.Text.Json.JsonSerializerOptions Plain = new() { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private static IResult Item(Row row) => Results.Text(row.Item.ToJsonString(Plain), "application/json");

        private static IResult Items(IEnumerable<KeyValuePair<string, Row>> rows) => Results.Text(new JsonArray(rows.Select(p => p.Value.Item.DeepClone()).ToArray()).ToJsonString(Plain), "application/json");

        public static void Map(WebApplication app, Store store, Blobs blobs)
        {
            // Runs f for the signed-in user.
            IResult AsUser(HttpContext context, Func<State, Account, IResult> f)
            {
                var userId = UserId(context, store);
                return store.Run(state => User(state, userId) is Account user ? f(state, user) : Unauthorized());
            }

            IResult OnTable(HttpContext context, string table, Func<Dictionary<string, Row>, IResult> f) =>
                !DataTables.Contains(table) ? Fail(404, "Table not found") : AsUser(context, (state, user) => f(store.Table(user.Id, table)));

            var data = app.MapGroup("/api/v1");

            data.MapGet("/{table}/lastops", (HttpContext context, string table, string lastUpdate, int? milSeconds, int? index, int? range) => OnTable(context, table, rows =>
                Results.Json(After(rows, lastUpdate, milSeconds, index, range).Select(p => Marker(p.Key, p.Value)).ToList())));

            data.MapGet("/{table}", (HttpContext context, string table, string lastUpdate, int? milSeconds, int? index, int? range) => OnTable(context, table, rows =>
                Items(After(rows.Where(p => !p.Value.Deleted), lastUpdate, milSeconds, index, range))));

            data.MapGet("/{table}/{id}", (HttpContext context, string table, string id) => OnTable(context, table, rows =>
                rows.TryGetValue(id, out var row) && !row.Deleted ? Item(row) : Fail(404, "Id incorrect")));

            // The item as sent, with the server's dates written in.
            IResult Write(Dictionary<string, Row> rows, JsonObject item, bool add)
            {
                var id = (string)item?["id"];
                if (string.IsNullOrEmpty(id))
                    return Fail(400, "Id incorrect");
                rows.TryGetValue(id, out var row);
                if (add && row != null)
                    return Fail(409, "Id already used");
                if (!add && (row == null || row.Deleted))
                    return Fail(404, "Id incorrect");
                var now = store.Now();
                if (row == null)
                {
                    var created = DateTimeOffset.TryParse((string)item["creationDate"], CultureInfo.InvariantCulture, out var date) && date.Year > 1 ? date : now;
                    rows[id] = row = new Row { CreationDate = created };
                }
                item["creationDate"] = row.CreationDate.ToString("o");
                item["lastUpdatedDate"] = now.ToString("o");
                row.Item = item;
                row.LastUpdatedDate = now;
                return Results.Json(Marker(id, row));
            }

            data.MapPost("/{table}", (HttpContext context, string table, JsonObject item) => OnTable(context, table, rows => Write(rows, item, true)));

            data.MapPut("/{table}/{id}", (HttpContext context, string table, string id, JsonObject item) => OnTable(context, table, rows =>
                (string)item?["id"] != id ? Fail(400, "Id incorrect") : Write(rows, item, false)));

            // A deletion stays as a tombstone, so that other devices learn of it.
            data.MapDelete("/{table}/{id}", (HttpContext context, string table, string id) => OnTable(context, table, rows =>
            {
                if (!rows.TryGetValue(id, out var row))
                    return Fail(404, "Id incorrect");
                if (!row.Deleted)
                {
                    row.Deleted = true;
                    row.LastUpdatedDate = store.Now();
                    row.Item = new JsonObject { ["id"] = id };
                }
                return Results.Json(Marker(id, row));
            }));

            // The news of a locale, read by every user; written by whoever runs the server
            // (news.json in the data folder: {"en": [{"title": ..., "sentence": ..., "expirationDate": ...}]},
            // its fields in the README).
            var news = app.MapGroup("/api/v1/GlobalNotification/{locale}");
            IResult OnNews(HttpContext context, string locale, Func<Dictionary<string, Row>, IResult> f) =>
                string.IsNullOrWhiteSpace(locale) ? Fail(400, "Language incorrect") : AsUser(context, (state, user) => f(state.News.TryGetValue(locale, out var rows) ? rows : new()));
            news.MapGet("/lastops", (HttpContext context, string locale, string lastUpdate, int? milSeconds, int? index, int? range) => OnNews(context, locale, rows =>
                Results.Json(After(rows, lastUpdate, milSeconds, index, range).Select(p => Marker(p.Key, p.Value)).ToList())));
            news.MapGet("", (HttpContext context, string locale, string lastUpdate, int? milSeconds, int? index, int? range) => OnNews(context, locale, rows =>
                Items(After(rows.Where(p => !p.Value.Deleted), lastUpdate, milSeconds, index, range))));
            news.MapGet("/{id}", (HttpContext context, string locale, string id) => OnNews(context, locale, rows =>
                rows.TryGetValue(id, out var row) && !row.Deleted ? Item(row) : Fail(404, "Id incorrect")));
            news.MapPost("/{id}/click", (HttpContext context, string locale, string id) => OnNews(context, locale, rows =>
            {
                if (!rows.TryGetValue(id, out var row))
                    return Fail(404, "Id incorrect");
                row.Clicks++;
                return Results.Json(Marker(id, row));
            }));
            LoadNews(store, app.Configuration["Server:DataFolder"]);

            MapBlobs(app, store, blobs);
            MapExtension(app, store, AsUser);
        }

        /// <summary>Items of news.json not yet known are added, dated now.</summary>
        private static void LoadNews(Store store, string folder)
        {
            var file = Path.Combine(string.IsNullOrEmpty(folder) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "meldaza-server") : folder, "news.json");
            if (!File.Exists(file))
                return;
            store.Run(state =>
            {
                foreach (var locale in JsonNode.Parse(File.ReadAllText(file)).AsObject())
                {
                    if (!state.News.TryGetValue(locale.Key, out var rows))
                        state.News[locale.Key] = rows = new();
                    foreach (var item in locale.Value.AsArray().Select(p => p.AsObject()))
                    {
                        // An item without an id gets one from its content, the same at every start.
                        var id = (string)item["id"] ?? new Guid(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(locale.Key + item.ToJsonString()))).ToString();
                        if (rows.ContainsKey(id))
                            continue;
                        var now = store.Now();
                        var copy = item.DeepClone().AsObject();
                        copy["id"] = id;
                        copy["locale"] = locale.Key;
                        copy["creationDate"] = now.ToString("o");
                        copy["lastUpdatedDate"] = now.ToString("o");
                        rows[id] = new Row { Item = copy, CreationDate = now, LastUpdatedDate = now };
                    }
                }
                return 0;
            });
        }

        private static void MapBlobs(WebApplication app, Store store, Blobs blobs)
        {
            var api = app.MapGroup("/api/v2");
            // Kind, the user's container prefix, and the blob of an id in it.
            var kinds = new Dictionary<string, (string Prefix, Func<string, string> Blob)>
            {
                ["BlobImage"] = ("img", id => id + ".jpg"),
                ["BlobLayer"] = ("layer", id => id + ".png"),
                ["BlobSharingZip"] = ("zip", id => "zip" + id + ".zip"),
            };

            string SignedIn(HttpContext context) => store.Run(state => User(state, UserId(context, store))?.Id);

            bool IdOk(string id) => Guid.TryParse(id, out _);

            async Task<object> ReadToken(string user, string kind, string id)
            {
                var (prefix, blob) = kinds[kind];
                var exists = IdOk(id) && await blobs.ExistsAsync(prefix + "-" + user, blob(id));
                return new { id, urlToken = exists ? blobs.ContainerUrl(prefix + "-" + user, "rl") : "blobnull" };
            }

            api.MapGet("/{kind}/{id}/read", async (HttpContext context, string kind, string id) =>
            {
                var user = SignedIn(context);
                if (user == null)
                    return Unauthorized();
                if (kind != "BlobImage" && kind != "BlobLayer")
                    return Fail(404, "Not found");
                return IdOk(id) ? Results.Json(await ReadToken(user, kind, id)) : Fail(400, "Id incorrect");
            });

            // A blob already there is written over only on a retry.
            api.MapPost("/{kind}/{id}/write", async (HttpContext context, string kind, string id, bool? retry) =>
            {
                var user = SignedIn(context);
                if (user == null)
                    return Unauthorized();
                if (!kinds.TryGetValue(kind, out var place))
                    return Fail(404, "Not found");
                if (!IdOk(id))
                    return Fail(400, "Id incorrect");
                if (retry != true && await blobs.ExistsAsync(place.Prefix + "-" + user, place.Blob(id)))
                    return Fail(409, "Id already used");
                await blobs.EnsureContainerAsync(place.Prefix + "-" + user);
                return Results.Json(new { id, urlToken = blobs.ContainerUrl(place.Prefix + "-" + user, "racwl") });
            });

            api.MapPost("/{kind}/list", async (HttpContext context, string kind, List<string> ids) =>
            {
                var user = SignedIn(context);
                if (user == null)
                    return Unauthorized();
                if (kind != "BlobImage" && kind != "BlobLayer")
                    return Fail(404, "Not found");
                var answer = new List<object>();
                foreach (var id in ids ?? new List<string>())
                    answer.Add(await ReadToken(user, kind, id));
                return Results.Json(answer);
            });

            // A shared zip is read by its sender and by the contacts it went to.
            api.MapPost("/BlobSharingZip/read", (HttpContext context, SharingZipDTO dto) =>
            {
                var user = SignedIn(context);
                if (user == null)
                    return Unauthorized();
                if (string.IsNullOrEmpty(dto.ZipId))
                    return Fail(400, "Id incorrect");
                var share = store.Run(state => state.Shares.TryGetValue(dto.ZipId, out var s) ? s : null);
                if (share == null || share.FromId != dto.FromContactId || (share.FromId != user && !share.ToIds.Contains(user)))
                    return Fail(403, "Not authorized");
                return Results.Json(new { id = dto.ZipId, urlToken = blobs.ContainerUrl("zip-" + share.FromId, "rl") });
            });

            // Thumbnails of the news and handwriting models are the server's own blobs, put in
            // azurite by whoever runs it (containers "thumbnails" and "models").
            api.MapGet("/BlobThumbnail/{id}/read", async (HttpContext context, string id) =>
            {
                if (SignedIn(context) == null)
                    return Unauthorized();
                if (!IdOk(id) || !await blobs.ExistsAsync("thumbnails", id + ".jpg"))
                    return Fail(404, "Id incorrect");
                return Results.Json(new { id, urlToken = blobs.ContainerUrl("thumbnails", "rl") });
            });

            api.MapGet("/BlobModel/{lang}/read", async (HttpContext context, string lang) =>
            {
                if (SignedIn(context) == null)
                    return Unauthorized();
                if (lang.Length < 2 || !lang.All(char.IsLetter) || !await blobs.ExistsAsync("models", lang.ToLowerInvariant() + ".zip"))
                    return Fail(404, "Language incorrect");
                return Results.Json(new { urlToken = blobs.BlobUrl("models", lang.ToLowerInvariant() + ".zip", "r") });
            });

            // The user's own picture: read as a blob URL, written into the user's container.
            api.MapGet("/BlobPicture/read", async (HttpContext context) =>
            {
                var user = SignedIn(context);
                if (user == null)
                    return Unauthorized();
                var exists = await blobs.ExistsAsync("pic-" + user, "picture.jpg");
                return Results.Json(new { urlToken = exists ? blobs.BlobUrl("pic-" + user, "picture.jpg", "r") : "blobnull", filename = "picture.jpg" });
            });

            api.MapPost("/BlobPicture/write", async (HttpContext context) =>
            {
                var user = SignedIn(context);
                if (user == null)
                    return Unauthorized();
                await blobs.EnsureContainerAsync("pic-" + user);
                return Results.Json(new { urlToken = blobs.ContainerUrl("pic-" + user, "racwl"), filename = "picture.jpg" });
            });

            // The user's search corpus (corpus-USER/corpus.ind), with its date; made again first when the pages changed.
            api.MapGet("/BlobCorpus/read", async (HttpContext context) =>
            {
                var user = SignedIn(context);
                if (user == null)
                    return Unauthorized();
                await Corpus.UpdateAsync(store, blobs, user);
                var date = await blobs.LastModifiedAsync("corpus-" + user, "corpus.ind");
                return Results.Json(new { urlToken = date != null ? blobs.BlobUrl("corpus-" + user, "corpus.ind", "r") : "blobnull", lastUpdatedDate = date });
            });
        }

        private static void MapExtension(WebApplication app, Store store, Func<HttpContext, Func<State, Account, IResult>, IResult> asUser)
        {
            var api = app.MapGroup("/api/v4");

            // The user's folder of that colour at the top level, made when there is none; its id
            // comes back and the folder reaches the devices once one writes it (the asking device
            // pushes it with its count): listed as no change before, so that no pull writes the
            // server's bare folder over the device's own.
            api.MapPost("/DefaultFolder/{kind}", (HttpContext context, string kind, ColorFolderDTO dto) =>
            {
                if (kind != "Note" && kind != "Card" && kind != "FlashCard")
                    return Fail(404, "Not found");
                if (dto.Color == null)
                    return Fail(400, "Needs a color value");
                // sync_shared's ColorTypeDef: the 14 colours, PWHITEU (0) to P523U (13).
                if (dto.Color < 0 || dto.Color > 13)
                    return Fail(400, "Wrong color value");
                return asUser(context, (state, user) =>
                {
                    var rows = store.Table(user.Id, kind + "Folder");
                    var found = rows.FirstOrDefault(p => !p.Value.Deleted && (int?)p.Value.Item["colorValue"] == dto.Color && (string)p.Value.Item["parentFolderId"] == null);
                    if (found.Value == null)
                    {
                        var row = store.AddRow(user.Id, kind + "Folder", new JsonObject { ["title"] = dto.Title, ["colorValue"] = dto.Color, ["parentFolderId"] = null });
                        row.LastUpdatedDate = DateTimeOffset.MinValue;
                        found = new KeyValuePair<string, Row>((string)row.Item["id"], row);
                    }
                    return Results.Json(Marker(found.Key, found.Value));
                });
            });

            api.MapGet("/UserProfile", (HttpContext context) => asUser(context, (state, user) => Results.Json(new
            {
                userId = user.Id, hasOneNoteFolder = false, evernoteSubscription = (int?)null,
                proFileOption = user.ProFileOption, proFileAgeOption = user.ProFileAgeOption, proFileProOption = user.ProFileProOption,
            })));

            // No survey is running on this server.
            api.MapGet("/UserProfile/SurveyQuery", (HttpContext context) => asUser(context, (state, user) => Fail(404, "Survey not found")));

            api.MapGet("/UserProfile/PaperOptions/{paperId}", (HttpContext context, int paperId) => asUser(context, (state, user) =>
                paperId < 0 ? Fail(400, "Incorrect paperID") : Results.Json(new { paperId })));

            api.MapPost("/UserProfile/{what}", (HttpContext context, string what, JsonObject body) => asUser(context, (state, user) =>
            {
                switch (what)
                {
                    case "FirstScanCRM":
                        user.FirstScanAt ??= DateTimeOffset.UtcNow;
                        return Results.Json(true);
                    case "LastScanCRM":
                        user.LastScanAt = DateTimeOffset.UtcNow;
                        return Results.Json(true);
                    case "SurveyVote":
                        return Fail(404, "Survey not found");
                    case "LikeItVote":
                        if (user.LikeIt)
                            return Fail(409, "LikeIt already accepted");
                        user.LikeIt = true;
                        return Results.Json(true);
                    case "ProfileOptions":
                        int Option(string name) => body?[name] is JsonNode value ? (int)value : 0;
                        user.ProFileOption = Option("proFileOption");
                        user.ProFileAgeOption = Option("proFileAgeOption");
                        user.ProFileProOption = Option("proFileProOption");
                        return Results.Json(true);
                    default:
                        return Fail(404, "Not found");
                }
            }));
        }
    }
}
