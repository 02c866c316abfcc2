// Stand-in for the hardware and system state of the Android device behind the platform API (no
// Android type of its own): the one hook through which the device stand-in (stubs/AndroidHost)
// sets up and drives NFC, paired printers, installed services and the device's storage.
using Android.App;
using Android.Content;
using Android.Nfc;
using Android.OS;

namespace Android.StandIn;

public static class Device
{
    static readonly List<(string Name, string Address)> s_printers = new();
    static readonly List<InstalledService> s_services = new();
    static readonly Dictionary<IServiceConnection, InstalledService> s_connections = new();
    static readonly object s_fileLock = new();

    /// <summary>Folder for printed files, the Android id and the package manager's saved settings.</summary>
    public static string DataDir { get; set; } = Path.Combine(Path.GetTempPath(), "dranoren-device");

    /// <summary>The app's AndroidManifest.xml; by default src/Platforms/Android/AndroidManifest.xml above the program.</summary>
    public static string ManifestPath { get; set; } = FindManifest();

    /// <summary>Whether the device has NFC hardware (NfcAdapter.GetDefaultAdapter is null without).</summary>
    public static bool NfcPresent { get; set; } = true;

    /// <summary>Whether NFC is switched on in the settings.</summary>
    public static bool NfcEnabled { get; set; } = true;

    /// <summary>The user's answer to every runtime permission (camera, Bluetooth connect).</summary>
    public static bool GrantPermissions { get; set; } = true;

    /// <summary>Lines the device shows the user, such as "Gedruckt: FILE"; called on any thread.</summary>
    public static Action<string>? Output { get; set; }

    /// <summary>The activity created last: what Platform.CurrentActivity returns.</summary>
    public static Activity? CurrentActivity { get; internal set; }

    /// <summary>The paired Bluetooth printers.</summary>
    public static IReadOnlyList<(string Name, string Address)> Printers
    {
        get { lock (s_printers) return s_printers.ToArray(); }
    }

    /// <summary>Pairs a Bluetooth printer; each job written to it lands in DataDir as bluetooth-NAME.bin.</summary>
    public static void PairPrinter(string name, string address)
    {
        lock (s_printers)
            s_printers.Add((name, address));
    }

    /// <summary>Installs a service (package, full class name, intent action or null); onBind runs once, at the first bind.</summary>
    public static void InstallService(string packageName, string className, string? action, Func<IBinder> onBind)
    {
        lock (s_services)
            s_services.Add(new InstalledService(new ComponentName(packageName, className), action, onBind));
    }

    /// <summary>Holds a card with this UID to the phone's NFC reader; false if no app is in reader mode.</summary>
    public static bool HoldCard(byte[] uid) => NfcAdapter.Discover(uid);

    /// <summary>Ends the app's process state (application, activity, reader mode, bindings) before a new start.</summary>
    public static void RestartApp()
    {
        App.Application.Forget();
        CurrentActivity = null;
        NfcAdapter.Reset();
        Content.PM.PackageManager.Forget();
        lock (s_connections)
            s_connections.Clear();
    }

    /// <summary>RestartApp, then the factory state: NFC on, permissions granted, no printers, services or output.</summary>
    public static void Reset()
    {
        RestartApp();
        NfcPresent = NfcEnabled = GrantPermissions = true;
        Output = null;
        lock (s_printers)
            s_printers.Clear();
        lock (s_services)
            s_services.Clear();
    }

    static string FindManifest()
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            var path = Path.Combine(dir.FullName, "src", "Platforms", "Android", "AndroidManifest.xml");
            if (File.Exists(path))
                return path;
        }
        return "AndroidManifest.xml";
    }

    /// <summary>16 hex digits, made at random the first time and kept in DataDir, as a device keeps its id.</summary>
    internal static string AndroidId
    {
        get
        {
            var file = Path.Combine(DataDir, "android_id");
            if (!File.Exists(file))
            {
                Directory.CreateDirectory(DataDir);
                File.WriteAllText(file, Convert.ToHexStringLower(System.Security.Cryptography.RandomNumberGenerator.GetBytes(8)));
            }
            return File.ReadAllText(file).Trim();
        }
    }

    /// <summary>The installed service an intent names: by component, else by action (and package if given).</summary>
    internal static InstalledService? FindService(Intent intent)
    {
        lock (s_services)
        {
            return s_services.FirstOrDefault(s => intent.Component is { } c
                ? c.PackageName == s.Component.PackageName && c.ClassName == s.Component.ClassName
                : intent.Action != null && intent.Action == s.Action
                  && (intent.Package == null || intent.Package == s.Component.PackageName));
        }
    }

    internal static void AddConnection(IServiceConnection connection, InstalledService service)
    {
        lock (s_connections)
            s_connections[connection] = service;
    }

    internal static bool HasConnection(IServiceConnection connection)
    {
        lock (s_connections)
            return s_connections.ContainsKey(connection);
    }

    internal static bool RemoveConnection(IServiceConnection connection)
    {
        lock (s_connections)
            return s_connections.Remove(connection);
    }

    /// <summary>Runs work on the app's main thread (MAUI's dispatcher), or on the pool before one exists.</summary>
    internal static void PostToMain(Action action)
    {
        if (Microsoft.Maui.Dispatching.Dispatcher.GetForCurrentThread() is { } dispatcher)
            dispatcher.Dispatch(action);
        else
            ThreadPool.QueueUserWorkItem(_ => action());
    }

    /// <summary>A new file in DataDir named after NAME (NAME-2, NAME-3 … if taken).</summary>
    internal static string NewOutputFile(string name, string extension)
    {
        var safe = new string(name.Select(c => char.IsAsciiLetterOrDigit(c) || c is '-' or '_' ? c : '_').ToArray());
        Directory.CreateDirectory(DataDir);
        lock (s_fileLock)
        {
            var path = Path.Combine(DataDir, safe + extension);
            for (var n = 2; File.Exists(path); n++)
                path = Path.Combine(DataDir, $"{safe}-{n}{extension}");
            File.WriteAllBytes(path, []);
            return path;
        }
    }

    internal sealed class InstalledService(ComponentName component, string? action, Func<IBinder> onBind)
    {
        readonly Lazy<IBinder> _binder = new(onBind);

        public ComponentName Component { get; } = component;
        public string? Action { get; } = action;

        // Android keeps the binder a service returned and hands it to every later client.
        public IBinder GetBinder() => _binder.Value;
    }
}
