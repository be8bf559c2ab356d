// The player: starts the game server stand-in on 127.0.0.1 (unless GAME_SERVER_URL names one), which keeps its
// users beside the preferences file, loads build scene 0 and reads commands from standard input, one a line.
using System;
using System.Globalization;
using System.Linq;

namespace Player
{
    public static class Program
    {
        /// <summary>
        /// Printed once at start-up and again after an unknown command.
        /// </summary>
        private const string Help = "commands: tap X Y | drag X1 Y1 X2 Y2 | click NAME | type NAME [TEXT] | wait SECONDS | network on|off | facebook succeed|fail|cancel | screen | options | option NAME [VALUE] | quit";

        /// <summary>
        /// Always returns 0, both after quit and when input simply ends.
        /// </summary>
        public static int Main(string[] args)
        {
            // Threads that have not set their own culture parse and print numbers the invariant
            // way, so "1.5" reads the same on every machine.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            GameServer.Server server = null;
            // When GAME_SERVER_URL is already set, that server is used as it is, no local one
            // starts, and server stays null.
            if (Environment.GetEnvironmentVariable("GAME_SERVER_URL") == null)
            {
                // Users are saved in a file named after the preferences file with ".server.json"
                // added.
                server = new GameServer.Server(UnityEngine.PlayerPrefs.FilePath + ".server.json") { Log = line => Console.WriteLine("[server] " + line) }.Start(0);
                // Port is read back after Start(0), so the URL names the port the server actually
                // holds. It is set before Boot so everything started afterwards sees it.
                Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + server.Port);
            }

            var session = new Session { Output = Console.WriteLine };
            session.Boot();
            Console.WriteLine(Help);
            string line;
            // A null line means end of input, which ends the loop just as quit does.
            while ((line = Console.ReadLine()) != null)
            {
                // quit is handled here, so Execute never sees it; passed to Execute directly, it
                // would be answered as an unknown command.
                if (line.Trim() == "quit") break;
                // A null answer prints nothing, e.g. after wait, network or facebook.
                var answer = Execute(session, line.Trim());
                if (answer != null) Console.WriteLine(answer);
            }
            server?.Dispose();
            return 0;
        }

        public static string Execute(Session session, string line)
        {
            // Splits on spaces and drops empty pieces, so "tap  10 20" gives ["tap", "10", "20"];
            // tabs do not separate words.
            var parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            // Needs exactly count whole numbers after the command word: Numbers(2) on "tap 10 20"
            // gives [10, 20], while "tap 10" or "tap 10 x" gives null and the caller prints usage.
            int[] Numbers(int count) =>
                parts.Length == count + 1 && parts.Skip(1).All(p => int.TryParse(p, out _)) ? parts.Skip(1).Select(int.Parse).ToArray() : null;
            switch (parts[0])
            {
                case "tap":
                    var tap = Numbers(2);
                    return tap == null ? "usage: tap X Y" : session.Tap(tap[0], tap[1]);
                case "drag":
                    var drag = Numbers(4);
                    return drag == null ? "usage: drag X1 Y1 X2 Y2" : session.Drag(drag[0], drag[1], drag[2], drag[3]);
                case "click":
                    return parts.Length == 2 ? session.Click(parts[1]) : "usage: click NAME";
                case "type":
                    if (parts.Length < 2) return "usage: type NAME [TEXT]";
                    // TEXT is the rest of the raw line after NAME and one space, so inner spacing
                    // survives: "type Name  hi there" finds Name at 5 and takes from 5+4+1=10,
                    // which is " hi there". The search starts at 5, just past "type ".
                    return session.Type(parts[1], parts.Length == 2 ? "" : line.Substring(line.IndexOf(parts[1], 5) + parts[1].Length + 1));
                case "wait":
                    // Negative times are refused the same way as text that is not a number, e.g.
                    // "wait -1" and "wait abc".
                    if (parts.Length != 2 || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds) || seconds < 0)
                        return "usage: wait SECONDS";
                    session.Wait(seconds);
                    return null;
                case "network":
                    // The device's connection switched on or off, as airplane mode would.
                    if (parts.Length != 2 || (parts[1] != "on" && parts[1] != "off")) return "usage: network on|off";
                    // on becomes ReachableViaLocalAreaNetwork; off becomes NotReachable.
                    UnityEngine.Application.SetInternetReachability(parts[1] == "on" ? UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork : UnityEngine.NetworkReachability.NotReachable);
                    return null;
                case "facebook":
                    // The sign-in service's answer to the logins that follow.
                    if (parts.Length != 2 || !Enum.TryParse<Facebook.Unity.TestLoginOutcome>(parts[1], true, out var outcome)) return "usage: facebook succeed|fail|cancel";
                    // Matching ignores case, so "FAIL" works; the outcome stays in force until it
                    // is set again.
                    Facebook.Unity.FB.TestLoginOutcome = outcome;
                    return null;
                case "screen":
                    return ScreenView.Render();
                case "options":
                case "option":
                    // Both words go to Option, which tells them apart by parts[0].
                    return Option(session, parts);
                default:
                    return "unknown command: " + parts[0] + "\n" + Help;
            }
        }

        /// <summary>
        /// The debug panel (SRDebugger): `options` lists the options with their values; `option NAME VALUE`
        /// sets one, `option NAME` presses a button. NAME is the label without spaces, in any case.
        /// </summary>
        private static string Option(Session session, string[] parts)
        {
            var options = SRF.Service.SRServiceManager.GetService<SRDebugger.Services.IOptionsService>().Options;
            // A label "Show Grid" is matched as "ShowGrid".
            string Key(SRDebugger.OptionDefinition o) => o.Name.Replace(" ", "");
            string Show(SRDebugger.OptionDefinition o)
            {
                // A button has no value to read, so only the command that presses it is shown.
                if (o.IsMethod) return $"[{o.Category}] {o.Name}: option {Key(o)}";
                // A getter that throws comes back wrapped in TargetInvocationException; only that
                // entry shows the inner exception's type, so one bad getter does not spoil the
                // whole list.
                try { return $"[{o.Category}] {o.Name} = {Convert.ToString(o.GetValue(), CultureInfo.InvariantCulture)}: option {Key(o)} VALUE"; }
                catch (System.Reflection.TargetInvocationException e) { return $"[{o.Category}] {o.Name} unreadable ({e.InnerException?.GetType().Name}): option {Key(o)} VALUE"; }
            }
            // "options" followed by extra words is refused rather than ignored.
            if (parts[0] == "options")
                return parts.Length == 1 ? "options:\n" + string.Join("\n", options.Select(o => "  " + Show(o))) : "usage: options";
            if (parts.Length < 2 || parts.Length > 3) return "usage: option NAME [VALUE]";
            // When two labels give the same key, the first one in the service's order is used.
            var option = options.FirstOrDefault(o => string.Equals(Key(o), parts[1], StringComparison.OrdinalIgnoreCase));
            if (option == null) return "no option named " + parts[1] + " (see options)";
            // A button must come without a value and a setting must come with one: "option X 1" on
            // a button gives "X takes no value".
            if (option.IsMethod != (parts.Length == 2)) return option.IsMethod ? $"{Key(option)} takes no value" : $"usage: option {Key(option)} VALUE";
            try
            {
                if (option.IsMethod) option.Invoke();
                else option.SetValue(parts[2]);
            }
            catch (Exception e) when (e is FormatException || e is OverflowException)
            {
                // Here the option is a setting, so parts[2] exists; text that will not convert,
                // such as "abc" for an Int32, is reported instead of thrown.
                return $"{parts[2]} is not a {option.PropertyType.Name}";
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                // A frame still runs after a failure, as it does after success, so changes made
                // before the throw are processed before the next command.
                session.Frames(1);
                return $"{option.Name} failed: {e.InnerException?.GetType().Name}: {e.InnerException?.Message}";
            }
            session.Frames(1);
            // A button prints nothing; a setting prints its new state read back through Show.
            return option.IsMethod ? null : Show(option);
        }
    }
}
