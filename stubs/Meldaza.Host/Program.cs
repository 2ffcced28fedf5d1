// The console host: stands in for Android and the screen. It lays out the device's folders under
// HOME, starts the headless Forms platform and the app as MainActivity does, then reads one
// command a line (see Repl) until `quit` or the end of the input.
using Xamarin.Forms;

namespace Meldaza.Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The app keeps its data under the documents folder, which .NET finds only when it exists.
            var home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            Directory.CreateDirectory(Path.Combine(home, "Documents"));
            var device = Path.Combine(home, "device");
            Directory.CreateDirectory(device);
            Console.WriteLine($"[device] data under {home}");

            HeadlessForms.Init();
            HeadlessForms.Loop.OnError = e =>
            {
                File.AppendAllText(Path.Combine(device, "errors.log"), DateTime.Now + " " + e + "\n");
                Console.WriteLine($"[error] {e.GetType().Name}: {e.Message} (errors.log has the rest)");
            };
            var screen = new Screen();
            var repl = new Repl(HeadlessForms.Loop, screen);
            new Platform.MainActivity(device, repl, screen).OnCreate();
            repl.Run(Console.In, Console.Out, Console.IsInputRedirected);
            screen.SendDisappearingAll();
        }
    }
}
