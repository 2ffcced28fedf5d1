using Meldaza.Host;
using Meldaza.Host.Platform;

namespace Meldaza.Tests.App
{
    [Collection("server")]
    public class AppStartTests
    {
        /// <summary>
        /// A new user (no account on the device) starts the app headless, as the console host does:
        /// App.OnInitialized registers the services and, not signed in, opens the login page drawn
        /// from LoginPage.xaml with its English labels and buttons.
        /// </summary>
        [Fact]
        public void A_new_user_starts_on_the_login_page()
        {
            var home = Directory.CreateTempSubdirectory("meldaza-app-").FullName;
            var previousHome = Environment.GetEnvironmentVariable("HOME");
            Environment.SetEnvironmentVariable("HOME", home);
            var previousContext = SynchronizationContext.Current;
            try
            {
                Directory.CreateDirectory(Path.Combine(home, "Documents"));
                var device = Directory.CreateDirectory(Path.Combine(home, "device")).FullName;
                HeadlessForms.Init();
                var errors = new List<Exception>();
                HeadlessForms.Loop.OnError = errors.Add;
                var screen = new Screen();
                var repl = new Repl(HeadlessForms.Loop, screen);

                new MainActivity(device, repl, screen).OnCreate();
                // The splash stays while the start awaits its services off the UI thread.
                var started = DateTime.UtcNow;
                do
                {
                    repl.Settle();
                }
                while (screen.Print().Contains("FakeSplashPage") && DateTime.UtcNow - started < TimeSpan.FromSeconds(60));

                var printed = screen.Print();
                Assert.Empty(errors);
                Assert.Contains("NavigationPage > LoginPage", printed);
                Assert.Contains("label \"Log in\"", printed);
                Assert.Contains("entry \"\" (Email)", printed);
                Assert.Contains("button [Log in]", printed);
                Assert.Contains("label \"Forgot Password?\"", printed);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previousContext);
                Environment.SetEnvironmentVariable("HOME", previousHome);
                Directory.Delete(home, true);
            }
        }

        /// <summary>
        /// A page's sync that outlasts the notice's delay shows the notice, and ends it finished
        /// even when nothing changed.
        /// </summary>
        [Fact]
        public async Task A_long_sync_that_changes_nothing_ends_its_notice()
        {
            var handler = new SynchHandler(async token => { await Task.Delay(500, token); return false; }, true, null, () => Task.CompletedTask, 50);
            await handler.Execute();
            Assert.Equal(SynchronizationStatus.Finished, handler.Status);
        }
    }
}
