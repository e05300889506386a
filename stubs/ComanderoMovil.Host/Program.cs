// Stands in for the Android head and its renderer: starts the app as the device does, prints what it shows, and takes a person's commands on stdin.
using System;
using System.Globalization;
using System.Threading;
using ComanderoMovil.Host;

// Unlike a device, the app runs headless here: commands on stdin stand in for touches, each
// command is followed by up to 15 seconds' wait for the app to go idle, and the end of input ends
// the run.
var platform = HeadlessPlatform.Instance;
HeadlessPayment.Register();
platform.StartApp(() => new ComanderoMovil.App());
platform.WaitIdle(TimeSpan.FromSeconds(15));

const string Help = "commands: set NAME TEXT | tap NAME-or-TEXT | pull NAME | choose TEXT | back | show | wait SECONDS";
string line;
while ((line = Console.ReadLine()) != null)
{
    line = line.Trim();
    if (line.Length == 0 || line.StartsWith("#"))
        continue;
    if (Console.IsInputRedirected)
        Console.WriteLine("> " + line);
    var space = line.IndexOf(' ');
    var command = space < 0 ? line : line.Substring(0, space);
    var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
    try
    {
        switch (command)
        {
            case "set":
                var gap = rest.IndexOf(' ');
                if (gap < 0)
                    platform.Set(rest, "");
                else
                    platform.Set(rest.Substring(0, gap), rest.Substring(gap + 1));
                break;
            case "tap":
                platform.Tap(rest);
                break;
            case "pull":
                platform.Pull(rest);
                break;
            case "choose":
                platform.NextActionSheetChoice = rest;
                break;
            case "back":
                platform.Back();
                break;
            case "show":
                foreach (var text in platform.Texts())
                    Console.WriteLine("  " + text);
                break;
            case "wait":
                Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest, CultureInfo.InvariantCulture)));
                break;
            default:
                Console.WriteLine(Help);
                break;
        }
    }
    catch (Exception ex)
    {
        Console.WriteLine("error: " + ex.Message);
    }
    platform.WaitIdle(TimeSpan.FromSeconds(15));
}
platform.WaitIdle(TimeSpan.FromSeconds(15));
