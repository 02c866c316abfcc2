// Stand-in for an Android device's screen and hardware keys at a console: starts the app on the
// device stand-in and reads one command a line (typed or piped), printing the screen after each.
using System.Globalization;
using AndroidHost;

var options = new DeviceOptions();
for (var i = 0; i + 1 < args.Length; i += 2)
{
    options = args[i] switch
    {
        "--device" => options with { Profile = args[i + 1] },
        "--nfc" => options with { Nfc = args[i + 1] },
        "--data" => options with { DataDir = Path.GetFullPath(args[i + 1]) },
        _ => throw new ArgumentException($"Unknown option {args[i]}; use --device phone|midaria, --nfc on|off|none, --data DIR."),
    };
}

Console.WriteLine(options.Profile == "midaria" ? $"Gerät: midaria, Daten in {options.DataDir}" : $"Gerät: phone, NFC {options.Nfc}, Daten in {options.DataDir}");
var device = AndroidHost.Device.Start(options);
Console.Write(device.Screen());

while (Console.ReadLine() is { } line)
{
    line = line.Trim();
    if (line.Length == 0 || line.StartsWith('#'))
        continue;
    var space = line.IndexOf(' ');
    var command = space < 0 ? line : line[..space];
    var argument = space < 0 ? "" : line[(space + 1)..].Trim();
    Console.WriteLine($"> {line}");
    try
    {
        var screen = command switch
        {
            "screen" => device.Screen(),
            "tap" => device.Tap(argument),
            "longpress" => device.LongPress(argument),
            "type" => device.Type(argument),
            "nfc" => device.Nfc(argument),
            "scan" => device.Scan(argument),
            "back" => device.Back(),
            "sleep" => device.Sleep(),
            "resume" => device.Resume(),
            "wait" => device.Wait(double.Parse(argument, CultureInfo.InvariantCulture)),
            "quit" => null,
            _ => $"Unbekannter Befehl: {command} (screen, tap, longpress, type, nfc, scan, back, sleep, resume, wait, quit)\n",
        };
        if (screen == null)
            break;
        Console.Write(screen);
    }
    catch (Exception ex) when (ex is ArgumentException or FormatException or IOException or InvalidDataException)
    {
        Console.WriteLine($"Fehler: {ex.Message}");
    }
}
device.Quit();
