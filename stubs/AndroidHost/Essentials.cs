// Stand-in for the Android implementations of MAUI Essentials (Preferences over SharedPreferences,
// SecureStorage over the keystore, FileSystem, Connectivity, AppInfo, DeviceInfo, DeviceDisplay,
// Browser): the device's own storage is a data folder, and the plain net10.0 build of Essentials
// takes these through its internal SetDefault/SetCurrent.
using System.Globalization;
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace AndroidHost;

static class Essentials
{
    /// <summary>Hands the device's implementations to Essentials, replacing any of an earlier start.</summary>
    public static void Install(DeviceOptions options, Assembly app, Action<string> notice)
    {
        Set(typeof(Preferences), "SetDefault", new FilePreferences(Path.Combine(options.DataDir, "shared_prefs")));
        Set(typeof(SecureStorage), "SetDefault", new FileSecureStorage(Path.Combine(options.DataDir, "secure_storage.json")));
        Set(typeof(FileSystem), "SetCurrent", new DeviceFileSystem(options.DataDir));
        Set(typeof(Connectivity), "SetCurrent", new DeviceConnectivity());
        Set(typeof(AppInfo), "SetCurrent", new DeviceAppInfo(app));
        Set(typeof(DeviceInfo), "SetCurrent", new DeviceDeviceInfo(options.Profile));
        Set(typeof(DeviceDisplay), "SetCurrent", new DeviceScreen());
        Set(typeof(Browser), "SetDefault", new DeviceBrowser(notice));
    }

    static void Set(Type facade, string method, object implementation) =>
        facade.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!
            .Invoke(null, new[] { implementation });

    /// <summary>A JSON object of strings in a file, written through on every change.</summary>
    sealed class JsonStore(string path)
    {
        Dictionary<string, string>? _values;

        public Dictionary<string, string> Values =>
            _values ??= File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new()
                : new();

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.WriteAllText(path, JsonSerializer.Serialize(Values));
        }
    }

    /// <summary>One file per preferences name, values kept as invariant text as SharedPreferences keeps them typed.</summary>
    sealed class FilePreferences(string dir) : IPreferences
    {
        readonly Dictionary<string, JsonStore> _stores = new();

        JsonStore Store(string? sharedName)
        {
            var name = string.IsNullOrEmpty(sharedName) ? "default" : sharedName;
            if (!_stores.TryGetValue(name, out var store))
                _stores[name] = store = new JsonStore(Path.Combine(dir, name + ".json"));
            return store;
        }

        public bool ContainsKey(string key, string? sharedName = null)
        {
            lock (_stores) return Store(sharedName).Values.ContainsKey(key);
        }

        public void Remove(string key, string? sharedName = null)
        {
            lock (_stores)
            {
                var store = Store(sharedName);
                if (store.Values.Remove(key))
                    store.Save();
            }
        }

        public void Clear(string? sharedName = null)
        {
            lock (_stores)
            {
                var store = Store(sharedName);
                store.Values.Clear();
                store.Save();
            }
        }

        public void Set<T>(string key, T value, string? sharedName = null)
        {
            lock (_stores)
            {
                var store = Store(sharedName);
                // Android's SharedPreferences removes a key set to null.
                if (value is null)
                    store.Values.Remove(key);
                else
                    store.Values[key] = value switch
                    {
                        DateTime d => d.ToBinary().ToString(CultureInfo.InvariantCulture),
                        DateTimeOffset o => o.ToString("O", CultureInfo.InvariantCulture),
                        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                        _ => value.ToString()!,
                    };
                store.Save();
            }
        }

        public T Get<T>(string key, T defaultValue, string? sharedName = null)
        {
            string? text;
            lock (_stores)
                if (!Store(sharedName).Values.TryGetValue(key, out text))
                    return defaultValue;
            var type = typeof(T);
            object value = type == typeof(DateTime) ? DateTime.FromBinary(long.Parse(text, CultureInfo.InvariantCulture))
                : type == typeof(DateTimeOffset) ? DateTimeOffset.Parse(text, CultureInfo.InvariantCulture)
                : type == typeof(string) ? text
                : Convert.ChangeType(text, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
            return (T)value;
        }
    }

    /// <summary>Secure storage in one file of the app's private folder (no keystore here).</summary>
    sealed class FileSecureStorage(string path) : ISecureStorage
    {
        readonly JsonStore _store = new(path);

        public Task<string?> GetAsync(string key)
        {
            lock (_store) return Task.FromResult<string?>(_store.Values.GetValueOrDefault(key));
        }

        public Task SetAsync(string key, string value)
        {
            lock (_store)
            {
                _store.Values[key] = value;
                _store.Save();
            }
            return Task.CompletedTask;
        }

        public bool Remove(string key)
        {
            lock (_store)
            {
                var removed = _store.Values.Remove(key);
                _store.Save();
                return removed;
            }
        }

        public void RemoveAll()
        {
            lock (_store)
            {
                _store.Values.Clear();
                _store.Save();
            }
        }
    }

    sealed class DeviceFileSystem(string dataDir) : IFileSystem
    {
        public string CacheDirectory => Folder("cache");
        public string AppDataDirectory => Folder("files");

        string Folder(string name) => Directory.CreateDirectory(Path.Combine(dataDir, name)).FullName;

        // The app package's assets are the files shipped beside the app's assembly.
        public Task<Stream> OpenAppPackageFileAsync(string filename) =>
            Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));

        public Task<bool> AppPackageFileExistsAsync(string filename) =>
            Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
    }

    sealed class DeviceConnectivity : IConnectivity
    {
        /// <summary>
        /// Always reports WiFi with internet access, and ConnectivityChanged drops its handlers so
        /// it never fires; the Android implementation reads the live network state and raises the
        /// event when it changes.
        /// </summary>
        public IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.WiFi };
        public NetworkAccess NetworkAccess => NetworkAccess.Internet;
        public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged { add { } remove { } }
    }

    sealed class DeviceAppInfo(Assembly app) : IAppInfo
    {
        public string PackageName => Android.App.Application.Context.PackageName ?? "";
        public string Name => app.GetName().Name ?? "";
        public string VersionString => Version.ToString(3);
        public Version Version => app.GetName().Version ?? new Version(1, 0);
        public string BuildString => Version.Revision.ToString(CultureInfo.InvariantCulture);
        /// <summary>
        /// Does nothing in this stub, whereas the Android implementation opens the app's page in
        /// the system settings.
        /// </summary>
        public void ShowSettingsUI() { }
        /// <summary>
        /// Always light here; on Android this follows the system's dark-mode setting.
        /// </summary>
        public AppTheme RequestedTheme => AppTheme.Light;
        public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
        public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
    }

    sealed class DeviceDeviceInfo(string profile) : IDeviceInfo
    {
        public string Model => profile == "midaria" ? "MIDARIA Terminal" : "Stand-in Phone";
        public string Manufacturer => profile == "midaria" ? "MIDARIA" : "Stand-in";
        public string Name => Model;
        /// <summary>
        /// Always Android 14 whatever the profile, where the real DeviceInfo reports the device's
        /// own OS version.
        /// </summary>
        public string VersionString => "14";
        public Version Version => new(14, 0);
        public DevicePlatform Platform => DevicePlatform.Android;
        public DeviceIdiom Idiom => DeviceIdiom.Phone;
        public DeviceType DeviceType => DeviceType.Physical;
    }

    /// <summary>A 1080×2400 phone screen at 420 dpi, upright.</summary>
    sealed class DeviceScreen : IDeviceDisplay
    {
        public bool KeepScreenOn { get; set; }
        /// <summary>
        /// Fixed values, and MainDisplayInfoChanged never fires, unlike Android, which reports the
        /// real display and raises the event when it rotates or changes.
        /// </summary>
        public DisplayInfo MainDisplayInfo => new(1080, 2400, 2.625, DisplayOrientation.Portrait, DisplayRotation.Rotation0, 60);
        public event EventHandler<DisplayInfoChangedEventArgs>? MainDisplayInfoChanged { add { } remove { } }
    }

    sealed class DeviceBrowser(Action<string> notice) : IBrowser
    {
        public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
        {
            // Only records a device notice and reports success; the Android implementation
            // launches a browser or custom tab.
            notice($"Browser öffnet {uri}");
            return Task.FromResult(true);
        }
    }
}
