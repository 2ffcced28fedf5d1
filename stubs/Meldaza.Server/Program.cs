// Stand-in for the app's back end (identity server with its account, backup-e-mail and contact
// APIs; the data, blob-token and extension APIs of the sync; Google and Facebook sign-in; the
// IP-to-country lookup), which cannot be had. It serves on 127.0.0.1 exactly the routes the app's
// clients call (http_shared, oauth_shared v1-v3, sync_shared v1/v2/v4); the clients reach it
// through MELDAZA_SERVER_URL. Blobs are in azurite, whose SAS URLs the blob-token routes hand out.
// Settings: appsettings.json ("Urls" gives the port; Server:DataFolder, default
// $HOME/meldaza-server, holds state.json and mail.log).
using System.Text.Json.Nodes;

namespace Meldaza.Server
{
    public static class ServerApp
    {
        public static void Main(string[] args) => Build(args).Run();

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            var app = builder.Build();
            var settings = app.Configuration.GetSection("Server");
            var folder = settings["DataFolder"];
            if (string.IsNullOrEmpty(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "meldaza-server");
            var store = new Store(folder, app.Logger);
            var blobs = new Blobs(app.Configuration.GetSection("Azurite"));
            app.Logger.LogInformation("data in {Folder}", folder);
            IdentityRoutes.Map(app, store, blobs, settings);
            SyncRoutes.Map(app, store, blobs);
            return app;
        }
    }

    /// <summary>What the routes share: error answers, the caller's token.</summary>
    public static class Answer
    {
        /// <summary>A refusal as the clients read it: the status and a MessageDTO whose message
        /// holds the phrase they look for.</summary>
        public static IResult Fail(int status, string message) => Results.Json(new { statusCode = status, message }, statusCode: status);

        public static IResult Unauthorized() => Results.StatusCode(401);

        /// <summary>The claims of the bearer token, or null when there is none or it is not valid.</summary>
        public static JsonObject Claims(HttpContext context, Store store)
        {
            var header = context.Request.Headers.Authorization.ToString();
            return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? Tokens.Read(store.State.SigningKey, header.Substring(7).Trim()) : null;
        }

        /// <summary>The signed-in user's id (the token's "sub"), or null.</summary>
        public static string UserId(HttpContext context, Store store) => (string)Claims(context, store)?["sub"];

        /// <summary>The signed-in user, under Store.Run; null when the account is gone.</summary>
        public static Account User(State state, string userId) => userId != null && state.Accounts.TryGetValue(userId, out var account) ? account : null;
    }
}
