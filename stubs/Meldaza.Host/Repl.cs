// Stand-in for the person holding the phone: one command a line (from the terminal or a pipe).
// After each command, once the UI has been idle for a moment, the screen is printed again; a page
// or popup that changes by itself (a sign-in answered, a timer) is printed when it settles too.
using System.Collections.Concurrent;
using Xamarin.Forms;

namespace Meldaza.Host
{
    public sealed class Repl
    {
        private static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(400), MaxWait = TimeSpan.FromSeconds(30);
        private readonly UiLoop _loop;
        private readonly Screen _screen;

        /// <summary>The device's own events: scan, link, notify, sleep, resume (argument: the rest of the line).</summary>
        public readonly Dictionary<string, Action<string>> DeviceEvents = new Dictionary<string, Action<string>>();

        /// <summary>The device takes the back key first when it returns true (the camera open).</summary>
        public Func<bool> OnBack = () => false;

        private TaskCompletionSource<string> _prompt;

        /// <summary>Asks the person at the terminal; the next line typed is the answer.</summary>
        public Task<string> Prompt(string question)
        {
            Console.WriteLine(question);
            _prompt = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            return _prompt.Task;
        }

        public Repl(UiLoop loop, Screen screen)
        {
            _loop = loop;
            _screen = screen;
        }

        /// <summary>Runs each time the UI has settled (the device shows what the app handed it).</summary>
        public Action OnSettled = () => { };

        /// <summary>Runs work until the UI has settled, sending the page lifecycle as the screen changes.</summary>
        public void Settle()
        {
            string before;
            do
            {
                _loop.RunUntilIdle(Quiet, MaxWait);
                before = _screen.Signature;
                _screen.SyncLifecycle();
                _loop.RunUntilIdle(Quiet, MaxWait);
            }
            while (before != _screen.Signature);
            OnSettled();
        }

        /// <summary>Runs the commands read; each is written back before its effect when they come from a pipe (a terminal shows them as typed).</summary>
        public void Run(TextReader input, TextWriter output, bool echo)
        {
            var lines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string read;
                while ((read = input.ReadLine()) != null) lines.Add(read);
                lines.CompleteAdding();
            }) { IsBackground = true }.Start();

            string printed = null;
            bool print = true;
            // A page the app puts up as the whole screen (the splash while it starts) is shown at
            // once, settled or not.
            if (Application.Current != null)
            {
                Application.Current.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(Application.MainPage) && _prompt == null && Application.Current.MainPage != null)
                    {
                        output.Write(_screen.Print());
                        output.Flush();
                        printed = _screen.Signature;
                        print = false;
                    }
                };
            }
            while (true)
            {
                Settle();
                // While the device asks (the sign-in browser is open), the app is not on the screen.
                if (_prompt == null && (print || printed != _screen.Signature))
                {
                    output.Write(_screen.Print());
                    output.Flush();
                    printed = _screen.Signature;
                }
                string line = null;
                _loop.RunUntil(() => lines.TryTake(out line) || lines.IsCompleted || (_prompt == null && printed != _screen.Signature), TimeSpan.FromDays(1));
                print = false;
                if (line == null)
                {
                    if (!lines.IsCompleted) continue;
                    _prompt?.TrySetResult("");
                    return;
                }
                if (_prompt != null)
                {
                    var answer = _prompt;
                    _prompt = null;
                    if (echo) output.WriteLine("> " + line);
                    answer.SetResult(line);
                    print = true;
                    continue;
                }
                if (echo) output.WriteLine("> " + line);
                var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                try
                {
                    print = words[0] != "notify";
                    switch (words[0])
                    {
                        case "quit": return;
                        case "screen": break;
                        case "tap": _screen.Tap(int.Parse(words[1])); break;
                        case "type": _screen.Type(int.Parse(words[1]), words.Length > 2 ? words[2] : ""); break;
                        case "drag": _screen.Drag(int.Parse(words[1]), int.Parse(words[2])); break;
                        case "pinch": _screen.Pinch(int.Parse(words[1]), double.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture)); break;
                        case "back": if (!OnBack()) _screen.Back(); break;
                        default:
                            if (DeviceEvents.TryGetValue(words[0], out var deviceEvent)) deviceEvent(line.Trim().Substring(words[0].Length).Trim());
                            else { output.WriteLine("commands: screen | tap N | type N text | drag N M | pinch N SCALE | back | " + string.Join(" | ", DeviceEvents.Keys) + " | quit"); print = false; }
                            break;
                    }
                }
                catch (Exception e)
                {
                    output.WriteLine("[error] " + e.Message);
                }
            }
        }
    }
}
