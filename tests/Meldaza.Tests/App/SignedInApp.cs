using System.Net.Http.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Meldaza.Host;
using Meldaza.Host.Platform;
using Meldaza.Tests.Server;

namespace Meldaza.Tests.App
{
    /// <summary>
    /// The app headless in the console host, on a device of its own (HOME), with a new account
    /// made and activated on the server stand-in and signed in on the login page: the main page.
    /// Steps go through the host's screen (tap by the text shown) and device events.
    /// </summary>
    public sealed class SignedInApp : IDisposable
    {
        public readonly string Home = Directory.CreateTempSubdirectory("meldaza-app-").FullName;
        public readonly Screen Screen = new Screen();
        public readonly List<Exception> Errors = new List<Exception>();
        public Repl Repl { get; private set; }
        private readonly string _previousHome = Environment.GetEnvironmentVariable("HOME");
        private readonly SynchronizationContext _previousContext = SynchronizationContext.Current;

        public static async Task<SignedInApp> Start(StandIn server, string email, string password = "Passw0rd!")
        {
            await CreateAccount(server, email, password);
            var app = new SignedInApp();
            Environment.SetEnvironmentVariable("HOME", app.Home);
            Directory.CreateDirectory(Path.Combine(app.Home, "Documents"));
            var device = Directory.CreateDirectory(Path.Combine(app.Home, "device")).FullName;
            HeadlessForms.Init();
            HeadlessForms.Loop.OnError = app.Errors.Add;
            app.Repl = new Repl(HeadlessForms.Loop, app.Screen);
            new MainActivity(device, app.Repl, app.Screen).OnCreate();
            app.Settle();
            app.Type("(Email)", email);
            app.Type("(Password)", password);
            app.Tap("button [Log in]");
            // The welcome popup of a new user is closed
            app.Back();
            return app;
        }

        /// <summary>Makes the account as the app's sign-up does (create, then the code mailed).</summary>
        public static async Task CreateAccount(StandIn server, string email, string password)
        {
            var url = Environment.GetEnvironmentVariable("MELDAZA_SERVER_URL");
            using var http = new HttpClient { BaseAddress = new Uri(url) };
            var token = await http.PostAsync("/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
                { ["client_id"] = http_shared.Services.ServerRoutes.ClientId, ["grant_type"] = "client_credentials" }));
            var bearer = JsonNode.Parse(await token.Content.ReadAsStringAsync())["access_token"].ToString();
            http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", bearer);
            (await http.PostAsJsonAsync("/api/v1/account/create", new { email, password, cguValidated = true, locale = "en" })).EnsureSuccessStatusCode();
            (await http.PostAsJsonAsync("/api/v1/account/activation", new { email, code = server.Code(email), codeType = 0 })).EnsureSuccessStatusCode();
        }

        public string Print() => Screen.Print();

        public void Settle() => Repl.Settle();

        /// <summary>The number of the first line shown that holds the text.</summary>
        public int Number(string text)
        {
            var line = Print().Split('\n').FirstOrDefault(l => l.Contains(text) && Regex.IsMatch(l, @"^\s*\d+ "));
            Assert.True(line != null, "not on the screen: " + text + "\n" + Print());
            return int.Parse(line.Trim().Split(' ')[0]);
        }

        public void Tap(string text)
        {
            Screen.Tap(Number(text));
            Settle();
        }

        /// <summary>Taps the last line shown that holds the text.</summary>
        public void TapLast(string text)
        {
            var line = Print().Split('\n').Last(l => l.Contains(text) && Regex.IsMatch(l, @"^\s*\d+ "));
            Screen.Tap(int.Parse(line.Trim().Split(' ')[0]));
            Settle();
        }

        /// <summary>The view model of the page shown.</summary>
        public T ViewModel<T>() where T : class
        {
            var page = Xamarin.Forms.Application.Current.MainPage is Xamarin.Forms.NavigationPage navigation ? navigation.CurrentPage : Xamarin.Forms.Application.Current.MainPage;
            return Assert.IsAssignableFrom<T>(page.BindingContext);
        }

        /// <summary>Runs a command of the page's view model, as its button does.</summary>
        public void Run(System.Windows.Input.ICommand command, object parameter = null)
        {
            command.Execute(parameter);
            Settle();
        }

        public void Type(string text, string typed)
        {
            Screen.Type(Number(text), typed);
            Settle();
        }

        public void Back()
        {
            if (!Repl.OnBack()) Screen.Back();
            Settle();
        }

        public void Event(string name, string argument)
        {
            Repl.DeviceEvents[name](argument);
            Settle();
        }

        public void Dispose()
        {
            Screen.SendDisappearingAll();
            SynchronizationContext.SetSynchronizationContext(_previousContext);
            Environment.SetEnvironmentVariable("HOME", _previousHome);
            try { Directory.Delete(Home, true); } catch (IOException) { }
        }
    }
}
