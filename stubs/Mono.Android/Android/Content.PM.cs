// Stand-in for Android.Content.PM of Mono.Android (android.content.pm.PackageManager and its flags).
// The components are those the app's AndroidManifest.xml and its [Activity] attributes declare, as
// the real build merges them; explicit enabled states persist in the device's data folder.
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Device = Android.StandIn.Device;

namespace Android.Content.PM;

public sealed class PackageManager : Java.Lang.Object
{
    static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
    static PackageManager? s_instance;

    // Class name -> whether the manifest enables it; explicit settings override it.
    readonly Dictionary<string, bool> _components = new();
    readonly Dictionary<string, ComponentEnabledState> _settings = new();
    readonly string _settingsFile;

    internal static PackageManager Instance => s_instance ??= new PackageManager();

    internal static void Forget() => s_instance = null;

    internal string PackageName { get; }

    PackageManager()
    {
        var manifest = XDocument.Load(Device.ManifestPath);
        PackageName = (string?)manifest.Root?.Attribute("package")
            ?? throw new InvalidOperationException("The manifest names no package.");
        foreach (var element in manifest.Descendants().Where(e => e.Name.LocalName is "activity" or "activity-alias" or "service"))
        {
            if ((string?)element.Attribute(AndroidNs + "name") is { } name)
                _components[FullName(name)] = (string?)element.Attribute(AndroidNs + "enabled") != "false";
        }
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()
                     .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "Mono.Android")))
        {
            foreach (var type in assembly.GetTypes())
            {
                if (type.GetCustomAttribute<App.ActivityAttribute>() is { } activity)
                    _components.TryAdd(activity.Name ?? type.FullName!, true);
            }
        }

        _settingsFile = Path.Combine(Device.DataDir, "package-restrictions.txt");
        if (File.Exists(_settingsFile))
        {
            foreach (var line in File.ReadAllLines(_settingsFile))
            {
                var parts = line.Split('\t');
                _settings[parts[0]] = Enum.Parse<ComponentEnabledState>(parts[1]);
            }
        }
    }

    // ".X" and "X" are relative to the package, as the manifest's android:name allows.
    string FullName(string name) =>
        name.StartsWith('.') ? PackageName + name : name.Contains('.') ? name : PackageName + "." + name;

    string Known(ComponentName component)
    {
        if (component.PackageName != PackageName || !_components.ContainsKey(component.ClassName))
            throw new Java.Lang.IllegalArgumentException("Unknown component: " + component);
        return component.ClassName;
    }

    /// <summary>The explicit setting, or Default while none was made (the manifest's state applies).</summary>
    public ComponentEnabledState GetComponentEnabledSetting(ComponentName componentName)
    {
        lock (_settings)
            return _settings.GetValueOrDefault(Known(componentName), ComponentEnabledState.Default);
    }

    public void SetComponentEnabledSetting(ComponentName componentName, ComponentEnabledState newState, ComponentEnableOption flags)
    {
        var name = Known(componentName);
        lock (_settings)
        {
            if (newState == ComponentEnabledState.Default)
                _settings.Remove(name);
            else
                _settings[name] = newState;
            Directory.CreateDirectory(Device.DataDir);
            File.WriteAllLines(_settingsFile, _settings.Select(s => $"{s.Key}\t{s.Value}"));
        }
    }

    /// <summary>The installed service the intent would bind to, or null.</summary>
    public ResolveInfo? ResolveService(Intent intent, PackageInfoFlags flags) =>
        Device.FindService(intent) != null ? new ResolveInfo() : null;
}

/// <summary>What an intent resolved to.</summary>
public sealed class ResolveInfo : Java.Lang.Object;

public enum ComponentEnabledState
{
    Default = 0,
    Enabled = 1,
    Disabled = 2,
}

[Flags]
public enum ComponentEnableOption
{
    DontKillApp = 1,
}

[Flags]
public enum PackageInfoFlags
{
    MatchDefaultOnly = 0x10000,
}

[Flags]
public enum ConfigChanges
{
    Orientation = 0x80,
    ScreenLayout = 0x100,
    UiMode = 0x200,
    ScreenSize = 0x400,
    SmallestScreenSize = 0x800,
    Density = 0x1000,
}
