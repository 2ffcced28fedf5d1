using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using http_shared.Domain.Services;
using Newtonsoft.Json.Linq;
using sync_shared.Persistences;

namespace Meldaza.Tests.Sync
{
    /// <summary>
    /// AppDbStore keeps its file path in a static field and the services share static sync flags,
    /// so the tests of this part run one at a time.
    /// </summary>
    [CollectionDefinition("sync database", DisableParallelization = true)]
    public class SyncDatabaseCollection
    {
    }

    /// <summary>
    /// A per-user database file, opened the way the app opens it.
    /// </summary>
    public static class TestDb
    {
        /// <summary>
        /// With no path, each call gets a new empty file. Passing a path reopens an existing
        /// database.
        /// </summary>
        public static async Task<AppDbStore> OpenAsync(string path = null)
        {
            var store = new AppDbStore(path ?? Path.Combine(Path.GetTempPath(), "meldaza-test-" + Guid.NewGuid() + ".db"));
            Assert.True(await store.InitializeAsync());
            return store;
        }
    }

    /// <summary>
    /// The signed-in account as the services see it: online or not, and how often a refused call
    /// asked it to sign in again.
    /// </summary>
    public class TestAccount : DispatchProxy
    {
        public bool Online = true;
        public int SignInRenewals;

        public static (IHttpClientAccount Account, TestAccount State) Create(bool online = true)
        {
            var account = DispatchProxy.Create<IHttpClientAccount, TestAccount>();
            // The proxy returned by Create is itself the TestAccount, so tests change its fields
            // through this reference.
            var state = (TestAccount)(object)account;
            state.Online = online;
            return (account, state);
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            switch (targetMethod.Name)
            {
                case nameof(IHttpClientAccount.IsConnectedToInternet):
                    return Online;
                case nameof(IHttpClientAccount.TryAuthentificateOrDisconnect):
                    SignInRenewals++;
                    return Task.CompletedTask;
                case nameof(IHttpClientAccount.RefreshTokenOfApiAsync):
                    return Task.FromResult("token-of-ann");
                default:
                    // Every other member returns its default: zero or false for value types, null
                    // otherwise.
                    return targetMethod.ReturnType.IsValueType ? Activator.CreateInstance(targetMethod.ReturnType) : null;
            }
        }
    }

    /// <summary>
    /// The server on 127.0.0.1 for these tests, reached through MELDAZA_SERVER_URL. It keeps the v1
    /// tables in memory (change markers strictly after a date, deletions kept as tombstones);
    /// Answer, when set, answers a request first (status and JSON body, or null to go on).
    /// </summary>
    public sealed class TestServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// Keyed by table name, then by item id. A delete keeps the row and only sets Deleted, so
        /// lastops can still report it.
        /// </summary>
        private readonly Dictionary<string, Dictionary<string, (JObject Item, DateTimeOffset Updated, bool Deleted)>> _tables = new();
        private DateTimeOffset _clock = DateTimeOffset.MinValue;

        public string Url { get; }
        public Func<string, string, (int, string)?> Answer;
        public readonly List<string> Requests = new();
        public string Authorization;

        public TestServer()
        {
            // HttpListener needs a concrete port, so a free one is found by binding port 0 briefly
            // and then releasing it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(Url + "/");
            _listener.Start();
            _ = Task.Run(ServeAsync);
        }

        /// <summary>
        /// Services built inside this call take the server's address.
        /// </summary>
        public T Serve<T>(Func<T> create)
        {
            // The value in place before is restored even if create throws. Only services
            // constructed inside create pick up this URL.
            var before = Environment.GetEnvironmentVariable("MELDAZA_SERVER_URL");
            Environment.SetEnvironmentVariable("MELDAZA_SERVER_URL", Url);
            try
            {
                return create();
            }
            finally
            {
                Environment.SetEnvironmentVariable("MELDAZA_SERVER_URL", before);
            }
        }

        public IEnumerable<JObject> Items(string table, bool deleted = false)
        {
            // Rows are copied into a list inside the lock, so callers enumerate them while the
            // serve loop keeps writing.
            lock (_tables)
                return _tables.TryGetValue(table, out var rows) ? rows.Values.Where(p => p.Deleted == deleted).Select(p => p.Item).ToList() : new List<JObject>();
        }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    // GetContextAsync throws once Dispose closes the listener, and that ends the
                    // loop.
                    return;
                }
                var request = context.Request;
                var body = new StreamReader(request.InputStream).ReadToEnd();
                var route = request.Url.AbsolutePath.Trim('/');
                lock (Requests)
                    Requests.Add(request.HttpMethod + " " + route);
                // Only the header of the most recent request is kept.
                Authorization = request.Headers["Authorization"];
                (int, string) answer;
                try
                {
                    // An Answer that returns null falls through to the in-memory tables.
                    answer = Answer?.Invoke(request.HttpMethod, route) ?? Table(request, route, body);
                }
                catch (Exception exception)
                {
                    // Any failure becomes a 500, for example an unknown id on DELETE, a body that
                    // isn't JSON or a query value that isn't a number.
                    answer = (500, "{\"message\":\"" + exception.GetType().Name + "\"}");
                }
                var (status, json) = answer;
                var bytes = Encoding.UTF8.GetBytes(json ?? "");
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(bytes);
                context.Response.Close();
            }
        }

        private (int, string) Table(HttpListenerRequest request, string route, string body)
        {
            var parts = route.Split('/');
            // Only api/v1/{table}/... is served here. Anything else gets a 404 with an empty body.
            if (parts.Length < 3 || parts[0] != "api" || parts[1] != "v1")
                return (404, null);
            lock (_tables)
            {
                if (!_tables.TryGetValue(parts[2], out var rows))
                    _tables[parts[2]] = rows = new();
                if (request.HttpMethod == "GET")
                {
                    // The bound is lastUpdate plus milSeconds. For example, lastUpdate T with
                    // milSeconds=250 gives T+250 ms. Rows must be strictly newer than the bound,
                    // and without lastUpdate every row qualifies.
                    var after = request.QueryString["lastUpdate"] == null ? DateTimeOffset.MinValue
                        : DateTimeOffset.Parse(request.QueryString["lastUpdate"]).AddMilliseconds(int.Parse(request.QueryString["milSeconds"] ?? "0"));
                    // lastops returns markers and includes tombstones. A plain GET returns whole
                    // items and leaves deleted ones out.
                    var ops = parts.Length > 3 && parts[3] == "lastops";
                    // index and range page through the sorted rows, defaulting to 0 and 1000.
                    var found = rows.Values.Where(p => p.Updated > after && (ops || !p.Deleted)).OrderBy(p => p.Updated)
                        .Skip(int.Parse(request.QueryString["index"] ?? "0")).Take(int.Parse(request.QueryString["range"] ?? "1000"));
                    return (200, new JArray(found.Select(p => ops ? Marker(p.Item, p.Updated, p.Deleted) : p.Item)).ToString());
                }
                // Stamps are cut to whole milliseconds and kept at least 1 ms after the previous
                // one, so each write gets a unique, increasing time. For example, ticks 50_000_007
                // give 50_000_000, and a second write in the same millisecond gets 50_010_000.
                var now = _clock = new DateTimeOffset(Math.Max(DateTimeOffset.UtcNow.UtcTicks / 10000 * 10000, _clock.UtcTicks + 10000), TimeSpan.Zero);
                // DELETE stamps the stored item named in the path. A missing id in the path or an
                // unknown id throws, and the caller turns that into a 500.
                var item = request.HttpMethod == "DELETE" ? rows[parts[3]].Item : JObject.Parse(body);
                item["lastUpdatedDate"] = now;
                // Only POST sets creationDate. A PUT keeps whatever creationDate its body carries.
                if (request.HttpMethod == "POST")
                    item["creationDate"] = now;
                // The row is stored under the id in the body, not the id in the URL.
                rows[(string)item["id"]] = (item, now, request.HttpMethod == "DELETE");
                return (200, Marker(item, now, request.HttpMethod == "DELETE").ToString());
            }
        }

        private static JObject Marker(JObject item, DateTimeOffset updated, bool deleted)
        {
            // A marker carries only the id, both dates and the deleted flag.
            return new JObject { ["id"] = item["id"], ["creationDate"] = item["creationDate"], ["lastUpdatedDate"] = updated, ["deleted"] = deleted };
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
