using System.Net.Http.Json;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Meldaza.Host;
using Meldaza.Host.Platform;
using Meldaza.Tests.Server;
using Meldaza.ViewModels;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Meldaza.Tests.App
{
    /// <summary>
    /// The app started headless as the console host starts it, for a user whose account the
    /// server stand-in has made and activated (through its own routes), signed in on the login
    /// page: the main page is on screen. The view models are reached on the pages shown and their
    /// commands run as a tap runs them, the UI loop settled after each.
    /// </summary>
    public sealed class SignedInApp : IDisposable
    {
        public const string Password = "password-1";
        private readonly string _previousHome = Environment.GetEnvironmentVariable("HOME");
        private readonly SynchronizationContext _previousContext = SynchronizationContext.Current;
        public readonly string Home = Directory.CreateTempSubdirectory("meldaza-app-").FullName;
        public readonly List<Exception> Errors = new List<Exception>();
        public readonly string Email;
        private readonly Repl _repl;
        private readonly Screen _screen;

        /// <param name="signIn">false: no account made, the app left on its login page.</param>
        /// <param name="create">false: the account is there already (CreateAccount).</param>
        public SignedInApp(StandIn server, string email, bool signIn = true, bool create = true)
        {
            Email = email;
            if (signIn && create)
                CreateAccount(server, email).GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("HOME", Home);
            Directory.CreateDirectory(Path.Combine(Home, "Documents"));
            var device = Directory.CreateDirectory(Path.Combine(Home, "device")).FullName;
            HeadlessForms.Init();
            HeadlessForms.Loop.OnError = Errors.Add;
            _screen = new Screen();
            _repl = new Repl(HeadlessForms.Loop, _screen);
            new MainActivity(device, _repl, _screen).OnCreate();
            _repl.Settle();
            if (!signIn)
                return;

            var login = Vm<LoginViewModel>();
            login.Email.Value = email;
            login.Password.Value = Password;
            Run(login.LoginCommand);
            CloseAllPopups();
        }

        public static async Task CreateAccount(StandIn server, string email)
        {
            var url = Environment.GetEnvironmentVariable("MELDAZA_SERVER_URL");
            using var http = new HttpClient();
            var token = await http.PostAsync(url + "/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                { "client_id", "meldaza.mobile" }, { "grant_type", "client_credentials" }
            }));
            var access = (await token.Content.ReadFromJsonAsync<Dictionary<string, object>>())["access_token"].ToString();
            http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", access);
            (await http.PostAsJsonAsync(url + "/api/v1/account/create", new { email, password = Password, cguValidated = true, locale = "en" })).EnsureSuccessStatusCode();
            (await http.PostAsJsonAsync(url + "/api/v1/account/activation", new { email, code = server.Code(email) })).EnsureSuccessStatusCode();
        }

        /// <summary>
        /// The invitation link the account's contacts page shares (meldazalink://contact?p=NAME&amp;c=TOKEN),
        /// its pseudonym set: made through the server's routes.
        /// </summary>
        /// <param name="opened">another account's link this one opens (the server's add), which tells that account.</param>
        public static async Task<string> InvitationLink(string email, string pseudo, string opened = null)
        {
            using var http = new HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("MELDAZA_SERVER_URL")) };
            var token = await http.PostAsync("/connect/token", new FormUrlEncodedContent(new Dictionary<string, string>
                { { "client_id", "meldaza.mobile" }, { "grant_type", "password" }, { "username", email }, { "password", Password } }));
            http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", (await token.Content.ReadFromJsonAsync<Dictionary<string, object>>())["access_token"].ToString());
            (await http.PostAsJsonAsync("/api/v3/contact/pseudo", new { pseudoName = pseudo })).EnsureSuccessStatusCode();
            if (opened != null)
                (await http.PostAsJsonAsync("/api/v3/contact/add", new { contactToken = opened.Split("c=")[1] })).EnsureSuccessStatusCode();
            var invitation = await http.GetFromJsonAsync<Dictionary<string, object>>("/api/v3/contact/pseudotoken");
            return $"meldazalink://contact?p={pseudo}&c={invitation["contactToken"]}";
        }

        /// <summary>The page on top: the last modal one, else the main page, inside its navigation page.</summary>
        public Page Current
        {
            get
            {
                var page = Application.Current.MainPage;
                var modal = page.Navigation.ModalStack.LastOrDefault();
                page = modal ?? page;
                return page is NavigationPage navigation ? navigation.CurrentPage : page;
            }
        }

        public T Vm<T>() => (T)Current.BindingContext;

        /// <summary>The view model of the popup on top.</summary>
        public T Popup<T>() => (T)PopupNavigation.Instance.PopupStack.Last().BindingContext;

        public void Settle() => _repl.Settle();

        public string Print() => _screen.Print();

        /// <summary>Taps the first (or last) line shown that holds the text, by its number.</summary>
        public void Tap(string text, bool last = false)
        {
            _screen.Tap(Number(text, last));
            _repl.Settle();
        }

        public void Type(string text, string typed)
        {
            _screen.Type(Number(text, false), typed);
            _repl.Settle();
        }

        /// <summary>Pinches the first line shown that holds the text (`pinch N SCALE`).</summary>
        public void Pinch(string text, double scale)
        {
            _screen.Pinch(Number(text, false), scale);
            _repl.Settle();
        }

        /// <summary>Taps the notification that holds the text once it is shown (the host's `notify`, then `tap N`).</summary>
        public void TapNotification(string text)
        {
            var shade = "";
            for (int i = 0; i < 25 && !shade.Contains(text); i++)
            {
                Thread.Sleep(200);
                var output = Console.Out;
                var shown = new StringWriter();
                Console.SetOut(shown);
                try { Device("notify", ""); }
                finally { Console.SetOut(output); }
                shade = shown.ToString();
            }
            _screen.Tap(Number(text, false, shade));
            _repl.Settle();
        }

        private int Number(string text, bool last, string shown = null)
        {
            var lines = (shown ?? Print()).Split('\n').Where(l => l.Contains(text) && Regex.IsMatch(l, @"^\s*\d+ "));
            var line = last ? lines.LastOrDefault() : lines.FirstOrDefault();
            Assert.True(line != null, "not on the screen: " + text + "\n" + (shown ?? Print()));
            return int.Parse(line.Trim().Split(' ')[0]);
        }

        /// <summary>A device event as the host's command of that name sends it (`scan FOLDER`, `link URL`).</summary>
        public void Event(string name, string argument)
        {
            _repl.DeviceEvents[name](argument);
            _repl.Settle();
        }

        public void Run(ICommand command, object parameter = null)
        {
            command.Execute(parameter);
            _repl.Settle();
        }

        /// <summary>A device event of the host (scan FOLDER, link URL), as typed at its prompt.</summary>
        public void Device(string name, string argument)
        {
            _repl.DeviceEvents[name](argument);
            _repl.Settle();
        }

        /// <summary>
        /// Scans a note of that many pages (the main page's camera, its tutorial first, then the
        /// host's `scan FOLDER` of the session in Home/scan) and waits for the main page to count it.
        /// </summary>
        /// <param name="image">the pages' image (a PNG), else an image of one pixel.</param>
        public void ScanNote(string title, int pages = 1, byte[] image = null)
        {
            var session = Directory.CreateDirectory(Path.Combine(Home, "scan")).FullName;
            string Page(int id) => $"{{\"page\":{{\"paperID\":1,\"paperName\":\"Note\",\"pageID\":{id},\"filename\":\"page{id}.png\",\"width\":60,\"height\":80}}}}";
            File.WriteAllText(Path.Combine(session, "oxfordtags.json"),
                $"{{\"IDSession\":1,\"session\":[{{\"document\":{{\"appID\":1,\"appName\":\"Notes\",\"category\":\"Notes\",\"title\":\"{title}\",\"titleID\":1,\"color\":\"blue\",\"colorID\":1,\"actionbox\":false,\"overwrite\":false,\"landscape\":false,\"pages\":[{string.Join(",", Enumerable.Range(1, pages).Select(Page))}]}}}}]}}");
            for (int i = 1; i <= pages; i++)
                File.WriteAllBytes(Path.Combine(session, $"page{i}.png"), image ?? Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAIAAACQd1PeAAAADElEQVR4nGP4//8/AAX+Av4N70a4AAAAAElFTkSuQmCC"));
            CloseAllPopups();
            var main = Vm<MainViewModel>();
            var count = main.Items.Sum(item => item.Count);
            Run(main.ScanCommand);
            for (int i = 0; i < 5 && PopupNavigation.Instance.PopupStack.LastOrDefault()?.BindingContext is Meldaza.ViewModels.GeneralPopups.TutorialScanPopupViewModel tutorial; i++)
                Run(tutorial.ButtonCommand);
            Device("scan", session);
            CloseAllPopups();
            for (int i = 0; i < 25 && main.Items.Sum(item => item.Count) == count; i++)
            {
                Thread.Sleep(200);
                Settle();
            }
        }

        /// <summary>The device's back button.</summary>
        public void Back()
        {
            _screen.Back();
            _repl.Settle();
        }

        /// <summary>Answers the alert on top (accept or cancel), under the loader if one covers it.</summary>
        public void Answer(bool accept)
        {
            var alert = PopupNavigation.Instance.PopupStack.Last(p => p.BindingContext is AlertPopupViewModel);
            var vm = (AlertPopupViewModel)alert.BindingContext;
            Run(accept ? vm.OkCommand : vm.CancelCommand);
        }

        public void CloseAllPopups()
        {
            // The back button first, as a user closes them (the page that opened one then knows it
            // is closed); what back leaves open is taken off.
            while (PopupNavigation.Instance.PopupStack.Count > 0)
            {
                var count = PopupNavigation.Instance.PopupStack.Count;
                _screen.Back();
                _repl.Settle();
                if (PopupNavigation.Instance.PopupStack.Count >= count)
                {
                    PopupNavigation.Instance.RemovePageAsync(PopupNavigation.Instance.PopupStack.Last());
                    _repl.Settle();
                }
            }
        }

        public void Dispose()
        {
            CloseAllPopups();
            SynchronizationContext.SetSynchronizationContext(_previousContext);
            Environment.SetEnvironmentVariable("HOME", _previousHome);
            try { Directory.Delete(Home, true); } catch (IOException) { }
        }
    }
}
