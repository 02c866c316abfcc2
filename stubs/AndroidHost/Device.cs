// Stand-in for an Android phone or MIDARIA terminal running the app: starts it as Android does
// (application, then activity and its lifecycle), sets up the hardware (NFC, a paired Bluetooth
// printer, the terminal's services, storage in a data folder) and lets a person or a test look at
// the screen and touch it, hold cards to it, show its camera a code and press its keys.

using System.Globalization;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using StandInDevice = Android.StandIn.Device;

namespace AndroidHost;

public sealed record DeviceOptions
{
    /// <summary>"phone" (NFC and a paired Bluetooth printer) or "midaria" (the terminal's card reader and printer).</summary>
    public string Profile { get; init; } = "phone";

    /// <summary>The phone's NFC: "on", "off" (switched off in the settings) or "none" (no NFC hardware).</summary>
    public string Nfc { get; init; } = "on";

    /// <summary>The app's storage and the device's printouts; kept across starts.</summary>
    public string DataDir { get; init; } = Path.Combine(Path.GetTempPath(), "dranoren-device");
}

public sealed class Device
{
    static readonly TimeSpan Quiet = TimeSpan.FromMilliseconds(300);
    static readonly TimeSpan SettleLimit = TimeSpan.FromSeconds(10);
    static readonly TimeSpan TimerLimit = TimeSpan.FromSeconds(2);
    static Device? s_running;
    static int s_httpInFlight;

    readonly DeviceOptions _options;
    readonly MainLoop _loop;
    readonly List<string> _notices = new();
    readonly TerminalServices? _terminal;
    MauiAppCompatActivity _activity = null!;
    Entry? _focused;
    bool _background;
    bool _quit;
    long _timerBaseline;

    static Device() => System.Diagnostics.DiagnosticListener.AllListeners.Subscribe(new HttpWatcher());

    Device(DeviceOptions options)
    {
        _options = options;
        Directory.CreateDirectory(options.DataDir);

        StandInDevice.Reset();
        StandInDevice.DataDir = options.DataDir;
        StandInDevice.Output = Notice;
        if (options.Profile == "midaria")
            _terminal = new TerminalServices(options.DataDir, Notice);
        else
        {
            StandInDevice.NfcPresent = options.Nfc != "none";
            StandInDevice.NfcEnabled = options.Nfc == "on";
            StandInDevice.PairPrinter("Bondrucker", "66:22:B1:0A:3C:10");
        }
        Essentials.Install(options, typeof(DranoRen.MainApplication).Assembly, Notice);

        _loop = MainLoop.Start();
        // The merchant's device is set to German, so numbers, amounts and dates read as there.
        _loop.Invoke(() => CultureInfo.CurrentCulture = CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("de-DE"));
        _loop.UnhandledException += ex =>
        {
            Console.Error.WriteLine($"Unhandled exception on the main thread: {ex}");
            Notice($"Fehler im App-Hauptthread: {ex.GetType().Name}: {ex.Message}");
        };
    }

    /// <summary>Switches the device on with the app installed and starts the app. A running device is quit first.</summary>
    public static Device Start(DeviceOptions options)
    {
        if (options.Profile is not ("phone" or "midaria"))
            throw new ArgumentException($"Unknown device profile '{options.Profile}' (phone or midaria).", nameof(options));
        if (options.Nfc is not ("on" or "off" or "none"))
            throw new ArgumentException($"Unknown NFC state '{options.Nfc}' (on, off or none).", nameof(options));
        s_running?.Quit();

        var device = new Device(options);
        s_running = device;
        device._loop.Invoke(() =>
        {
            // Android creates the application object, then the launcher activity, on the main thread.
            var app = new DranoRen.MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            app.OnCreate();
            device._activity = new DranoRen.MainActivity();
            device.Lifecycle("OnCreate", (Bundle?)null);
            device.Lifecycle("OnStart");
            device.Lifecycle("OnResume");
        });
        // The first screen is what shows once the main thread is quiet (a splash page stays up on a timer).
        device.Settle(timers: false);
        return device;
    }

    /// <summary>What the screen shows now: page title, its lines in order, an open overlay and alert, and device messages.</summary>
    public string Screen() => _loop.Invoke(Render);

    /// <summary>Touches the element showing <paramref name="text"/> (or named so by x:Name); an open alert's button too.</summary>
    public string Tap(string text) => Touch(text, longPress: false);

    /// <summary>Holds a finger on the element past its long-press time.</summary>
    public string LongPress(string text) => Touch(text, longPress: true);

    /// <summary>Types into the entry touched last, else the first one shown; the text replaces the entry's.</summary>
    public string Type(string text) => Command(() =>
    {
        // An alert is modal: typing does not reach the page below it.
        if (_activity.OpenAlerts.LastOrDefault() is { } alert)
        {
            NoticeAlertOpen(alert);
            return;
        }
        _loop.Invoke(() =>
        {
            // The entry touched last keeps the focus only while the screen shows it (not once its page has gone).
            var entries = CurrentScreen().Touchable.Select(l => l.Element).OfType<Entry>().ToList();
            var entry = _focused != null && entries.Contains(_focused) ? _focused : entries.FirstOrDefault();
            if (entry == null)
                Notice("Kein Eingabefeld auf dem Bildschirm.");
            else if (!AndroidHost.Screen.IsEnabled(entry) || entry.IsReadOnly)
                Notice("Das Eingabefeld ist gesperrt.");
            else
            {
                _focused = entry;
                entry.Text = text;
            }
        });
    });

    /// <summary>Holds a card with this UID (hex) to the NFC reader, or the terminal's reader on midaria.</summary>
    public string Nfc(string uid)
    {
        var hex = new string(uid.Where(Uri.IsHexDigit).ToArray()).ToUpperInvariant();
        if (hex.Length == 0 || hex.Length % 2 != 0)
            throw new ArgumentException($"'{uid}' is no card UID in hex.", nameof(uid));
        return CommandExpectingReaction(() =>
        {
            if (_terminal == null && !StandInDevice.NfcPresent)
                Notice("Dieses Gerät hat kein NFC.");
            else if (_terminal == null && !StandInDevice.NfcEnabled)
                Notice("NFC ist ausgeschaltet; die Karte wird nicht gelesen.");
            else if (_terminal != null ? _terminal.HoldCard(hex) : StandInDevice.HoldCard(Convert.FromHexString(hex)))
                Notice($"Karte {hex} an den Leser gehalten.");
            else
                Notice($"Karte {hex} an den Leser gehalten, aber niemand liest gerade.");
        });
    }

    /// <summary>Shows the camera one frame from a PGM (P5) picture file.</summary>
    public string Scan(string pgmPath)
    {
        var (pixels, width, height) = ReadPgm(pgmPath);
        return CommandExpectingReaction(() =>
        {
            var camera = _loop.Invoke(() => CurrentScreen().Touchable.Select(l => l.Element)
                .OfType<ZXing.Net.Maui.Controls.CameraBarcodeReaderView>().FirstOrDefault());
            if (camera == null)
                Notice("Keine Kamera auf dem Bildschirm.");
            else
                // Frames arrive on the camera's own thread, not the UI thread.
                Task.Run(() => camera.OnCameraFrame(pixels, width, height)).GetAwaiter().GetResult();
        });
    }

    /// <summary>The hardware back key: closes an alert, goes back a page, or at the first page sends the app to the background.</summary>
    public string Back() => Command(() =>
    {
        if (_background)
            return;
        if (_activity.OpenAlerts.LastOrDefault() is { } alert)
        {
            _loop.Invoke(() => alert.Answer(false));
            return;
        }
        // Android 12 and later move a root launcher activity to the back instead of finishing it.
        if (!_loop.Invoke(_activity.OnBackPressed))
            ToBackground();
    });

    /// <summary>The app goes to the background (home key): paused, then stopped.</summary>
    public string Sleep() => Command(ToBackground);

    void ToBackground()
    {
        if (_background)
            return;
        _loop.Invoke(() =>
        {
            Lifecycle("OnPause");
            Lifecycle("OnStop");
        });
        _background = true;
    }

    /// <summary>The app comes back to the front.</summary>
    public string Resume() => Command(() =>
    {
        if (!_background)
            return;
        _loop.Invoke(() =>
        {
            Lifecycle("OnRestart");
            Lifecycle("OnStart");
            Lifecycle("OnResume");
        });
        _background = false;
    });

    /// <summary>Lets time pass.</summary>
    public string Wait(double seconds) => Command(() => Thread.Sleep(TimeSpan.FromSeconds(seconds)));

    /// <summary>Waits until the screen shows <paramref name="text"/> and returns the screen; throws TimeoutException with the last screen if not.</summary>
    public string WaitFor(string text, TimeSpan? timeout = null)
    {
        var until = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(10));
        while (true)
        {
            var screen = Screen();
            if (screen.Contains(text, StringComparison.Ordinal))
                return screen;
            if (DateTime.UtcNow > until)
                throw new TimeoutException($"The screen did not show '{text}' in time. It shows:\n{screen}");
            Thread.Sleep(100);
        }
    }

    /// <summary>Closes the app (as swiping it away does) and ends its main thread.</summary>
    public void Quit()
    {
        if (_quit)
            return;
        _quit = true;
        try
        {
            _loop.Invoke(() =>
            {
                if (!_background)
                {
                    Lifecycle("OnPause");
                    Lifecycle("OnStop");
                }
                Lifecycle("OnDestroy");
                // The process ends on Android; here the next start shares it, so the old app's message
                // subscribers must not hear the new app.
                WeakReferenceMessenger.Default.Reset();
                StrongReferenceMessenger.Default.Reset();
            });
        }
        finally
        {
            _loop.Quit();
            StandInDevice.RestartApp();
            if (s_running == this)
                s_running = null;
        }
    }

    string Touch(string text, bool longPress) => Command(() =>
    {
        if (_background)
        {
            Notice("Die App ist im Hintergrund.");
            return;
        }
        if (_activity.OpenAlerts.LastOrDefault() is { } alert)
        {
            // An alert is modal: only its buttons can be touched.
            if (text == alert.Accept || text == alert.Cancel)
                _loop.Invoke(() => alert.Answer(text == alert.Accept));
            else
                NoticeAlertOpen(alert);
            return;
        }

        var pending = _loop.Invoke(() =>
        {
            var screen = CurrentScreen();
            var line = screen.Find(text) ?? FindByName(screen, text);
            if (line == null)
            {
                Notice($"Nichts mit \"{text}\" auf dem Bildschirm.");
                return Task.CompletedTask;
            }
            return TouchLine(line, longPress);
        });
        // A touch lasts as long as the finger is held (a long press), so wait for it to end.
        pending.GetAwaiter().GetResult();
    });

    void NoticeAlertOpen(PlatformAlert alert) =>
        Notice($"Ein Hinweis ist offen; tippe {string.Join(" oder ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null))}.");

    Task TouchLine(ScreenLine line, bool longPress)
    {
        var element = line.Element;
        if (!AndroidHost.Screen.IsEnabled(element) && line.List == null)
        {
            Notice($"\"{line.Text}\" ist gesperrt.");
            return Task.CompletedTask;
        }

        if (FindUp<TouchBehavior>(element, e => e.Behaviors.OfType<TouchBehavior>().FirstOrDefault()) is { } touch)
        {
            var hold = longPress ? TimeSpan.FromMilliseconds(touch.LongPressDuration + 100) : TimeSpan.FromMilliseconds(50);
            return touch.TouchAsync(hold);
        }

        switch (element)
        {
            case Button button:
                var controller = (IButtonController)button;
                controller.SendPressed();
                controller.SendReleased();
                controller.SendClicked();
                return Task.CompletedTask;
            case Entry entry:
                _focused = entry;
                return Task.CompletedTask;
            case Switch toggle:
                toggle.IsToggled = !toggle.IsToggled;
                return Task.CompletedTask;
            case CheckBox check:
                check.IsChecked = !check.IsChecked;
                return Task.CompletedTask;
        }

        var handled = false;
        if (line.List is SelectableItemsView { SelectionMode: not SelectionMode.None } list)
        {
            list.SelectedItem = line.Item;
            handled = true;
        }
        if (FindUp<View>(element, e => e is View v && v.GestureRecognizers.OfType<TapGestureRecognizer>().Any() ? v : null) is { } tappable)
        {
            foreach (var tap in tappable.GestureRecognizers.OfType<TapGestureRecognizer>())
                typeof(TapGestureRecognizer).GetMethod("SendTapped", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)!
                    .Invoke(tap, new object?[] { tappable, null });
            handled = true;
        }
        if (!handled)
            Notice($"\"{line.Text}\" reagiert nicht auf Berührung.");
        return Task.CompletedTask;
    }

    // The element or the nearest of its parents (up to the page or list item) that has what is sought.
    static T? FindUp<T>(Element element, Func<VisualElement, T?> get) where T : class
    {
        for (Element? e = element; e != null && e is not Page && e is not ItemsView; e = e.Parent)
            if (e is VisualElement ve && get(ve) is { } found)
                return found;
        return null;
    }

    // x:Name: the page's names, and those of the controls with their own XAML on it.
    ScreenLine? FindByName(Screen screen, string name)
    {
        var page = CurrentPage();
        if (page == null)
            return null;
        foreach (var scope in new Element[] { page }.Concat(page.GetVisualTreeDescendants().OfType<ContentView>()))
        {
            if (scope.FindByName(name) is VisualElement { IsVisible: true } found && IsShown(found))
                return screen.Touchable.FirstOrDefault(l => l.Element == found)
                    ?? new ScreenLine(name, found, new[] { name });
        }
        return null;
    }

    static bool IsShown(VisualElement element)
    {
        for (Element? e = element; e != null; e = e.Parent)
            if (e is VisualElement { IsVisible: false })
                return false;
        return true;
    }

    Page? CurrentPage()
    {
        var window = _activity.MauiWindow;
        var page = window?.Page;
        if (page == null)
            return null;
        // A modal page covers the rest.
        var modal = (page is Shell shell ? shell.Navigation : window!.Navigation).ModalStack.LastOrDefault();
        return modal ?? page;
    }

    Screen CurrentScreen() => CurrentPage() is { } page ? AndroidHost.Screen.Read(page) : new Screen();

    string Render()
    {
        var text = new System.Text.StringBuilder();
        if (_quit)
            text.AppendLine("(App beendet)");
        else if (_background)
            text.AppendLine("(App im Hintergrund)");
        else
        {
            text.Append(CurrentScreen());
            foreach (var alert in _activity.OpenAlerts)
            {
                text.AppendLine($"!! {alert.Title}");
                if (!string.IsNullOrEmpty(alert.Message))
                    text.AppendLine(alert.Message);
                text.AppendLine(string.Join(" ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => $"[{b}]")));
            }
        }
        if (_options.Profile == "midaria")
            text.AppendLine($"Launcher: {string.Join(", ", EnabledLaunchers())}");
        lock (_notices)
            foreach (var notice in _notices)
                text.AppendLine($"Gerät: {notice}");
        return text.ToString();
    }

    /// <summary>The launcher entries the package manager has enabled: the main activity and the manifest's aliases.</summary>
    IEnumerable<string> EnabledLaunchers()
    {
        var context = Android.App.Application.Context;
        var packageName = context.PackageName!;
        XNamespace android = "http://schemas.android.com/apk/res/android";
        var aliases = XDocument.Load(StandInDevice.ManifestPath).Descendants("activity-alias")
            .Select(a => ((string)a.Attribute(android + "name")!, (string?)a.Attribute(android + "enabled") != "false"));
        var main = typeof(DranoRen.MainActivity).GetCustomAttributes(typeof(Android.App.ActivityAttribute), false)
            .Cast<Android.App.ActivityAttribute>().First().Name!;
        foreach (var (name, byDefault) in aliases.Prepend((main, true)))
        {
            var full = name.StartsWith('.') ? packageName + name : name;
            var state = context.PackageManager!.GetComponentEnabledSetting(new ComponentName(packageName, full));
            if (state == ComponentEnabledState.Enabled || (state == ComponentEnabledState.Default && byDefault))
                yield return name;
        }
    }

    string Command(Action action)
    {
        if (_quit)
            throw new InvalidOperationException("The app was quit; start the device again.");
        lock (_notices)
            _notices.Clear();
        action();
        Settle();
        return Screen();
    }

    // Card reads and camera frames reach the app on other threads, so give it a moment to react first.
    string CommandExpectingReaction(Action action) => Command(() =>
    {
        var before = _loop.Executed;
        action();
        var until = DateTime.UtcNow + TimeSpan.FromSeconds(2);
        while (_loop.Executed == before && DateTime.UtcNow < until)
            Thread.Sleep(20);
    });

    /// <summary>
    /// Waits until the main thread has been quiet for a moment and no web request is open; after a
    /// command also until timers the app started meanwhile (short delays before it goes on) ran out.
    /// </summary>
    void Settle(bool timers = true)
    {
        var until = DateTime.UtcNow + SettleLimit;
        Thread.Sleep(30);
        bool Quieted() => _loop.IsIdle(Quiet) && Volatile.Read(ref s_httpInFlight) == 0;
        while (DateTime.UtcNow < until && !Quieted())
            Thread.Sleep(20);
        // A periodic timer started by the command never runs out, so the wait for timers is short.
        var timersUntil = DateTime.UtcNow + TimerLimit;
        while (timers && Timer.ActiveCount > _timerBaseline && DateTime.UtcNow < timersUntil)
        {
            Thread.Sleep(20);
            while (DateTime.UtcNow < until && !Quieted())
                Thread.Sleep(20);
        }
        _timerBaseline = Timer.ActiveCount;
    }

    void Lifecycle(string name, params object?[] args) =>
        typeof(MauiAppCompatActivity).GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)!
            .Invoke(_activity, args);

    void Notice(string line)
    {
        lock (_notices)
            _notices.Add(line);
    }

    static (byte[] Pixels, int Width, int Height) ReadPgm(string path)
    {
        var data = File.ReadAllBytes(path);
        var pos = 0;
        string Token()
        {
            while (true)
            {
                while (pos < data.Length && char.IsWhiteSpace((char)data[pos]))
                    pos++;
                if (pos < data.Length && data[pos] == '#')
                    while (pos < data.Length && data[pos] != '\n')
                        pos++;
                else
                    break;
            }
            var start = pos;
            while (pos < data.Length && !char.IsWhiteSpace((char)data[pos]))
                pos++;
            return System.Text.Encoding.ASCII.GetString(data, start, pos - start);
        }
        if (Token() != "P5")
            throw new InvalidDataException($"{path} is no binary PGM (P5) file.");
        var width = int.Parse(Token());
        var height = int.Parse(Token());
        var max = int.Parse(Token());
        pos++; // the single whitespace before the pixels
        var bytesPerPixel = max < 256 ? 1 : 2;
        if (data.Length - pos < width * height * bytesPerPixel)
            throw new InvalidDataException($"{path} holds fewer pixels than its header says.");
        var pixels = new byte[width * height];
        for (var i = 0; i < pixels.Length; i++)
        {
            // Scaled to 8 bits; 16-bit samples are big-endian.
            var value = bytesPerPixel == 1 ? data[pos + i] : (data[pos + 2 * i] << 8) | data[pos + 2 * i + 1];
            pixels[i] = (byte)(value * 255 / max);
        }
        return (pixels, width, height);
    }

    /// <summary>Counts the app's open web requests through HttpClient's diagnostic events.</summary>
    sealed class HttpWatcher : IObserver<System.Diagnostics.DiagnosticListener>, IObserver<KeyValuePair<string, object?>>
    {
        public void OnNext(System.Diagnostics.DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerSystem.Diagnostics.DiagnosticListener")
                listener.Subscribe(this, name => name.StartsWith("System.Net.Http.HttpRequestOut", StringComparison.Ordinal));
        }

        public void OnNext(KeyValuePair<string, object?> value)
        {
            if (value.Key == "System.Net.Http.HttpRequestOut.Start")
                Interlocked.Increment(ref s_httpInFlight);
            else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
                Interlocked.Decrement(ref s_httpInFlight);
        }

        public void OnCompleted() { }
        public void OnError(Exception error) { }
    }
}
