// Stand-in for Android.Content of Mono.Android (android.content.Context, Intent, ComponentName, service binding).
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Device = Android.StandIn.Device;

namespace Android.Content;

/// <summary>Access to the device's system services, packages and installed services.</summary>
public abstract class Context : Java.Lang.Object
{
    public const string BluetoothService = "bluetooth";
    public const string PrintService = "print";

    protected Context() { }

    protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

    public PackageManager? PackageManager => PackageManager.Instance;

    public string? PackageName => PackageManager.Instance.PackageName;

    public ContentResolver? ContentResolver { get; } = new();

    public Java.Lang.Object? GetSystemService(string name) => name switch
    {
        BluetoothService => new Bluetooth.BluetoothManager(),
        PrintService => new Print.PrintManager(),
        _ => null,
    };

    /// <summary>
    /// Binds to an installed service: false when none matches the intent, else the connection is
    /// told on the main thread, after this returns, as on Android.
    /// </summary>
    public bool BindService(Intent service, IServiceConnection conn, Bind flags)
    {
        var found = Device.FindService(service);
        if (found == null)
            return false;
        Device.AddConnection(conn, found);
        Device.PostToMain(() =>
        {
            if (Device.HasConnection(conn))
                conn.OnServiceConnected(found.Component, found.GetBinder());
        });
        return true;
    }

    /// <summary>Ends a binding; Android does not call OnServiceDisconnected for it.</summary>
    public void UnbindService(IServiceConnection conn)
    {
        if (!Device.RemoveConnection(conn))
            throw new Java.Lang.IllegalArgumentException("Service not registered: " + conn);
    }
}

/// <summary>Gives access to content providers; here only the secure settings read through it.</summary>
public sealed class ContentResolver : Java.Lang.Object;

public interface IServiceConnection
{
    void OnServiceConnected(ComponentName? name, IBinder? service);
    void OnServiceDisconnected(ComponentName? name);
}

[Flags]
public enum Bind
{
    AutoCreate = 1,
}

/// <summary>Names a component: the package that holds it and its full class name.</summary>
public sealed class ComponentName(string pkg, string cls) : Java.Lang.Object
{
    public string PackageName { get; } = pkg;
    public string ClassName { get; } = cls;

    public override string ToString() => $"ComponentInfo{{{PackageName}/{ClassName}}}";
}

/// <summary>What to start or bind: an action, a package, or one component.</summary>
public sealed class Intent : Java.Lang.Object
{
    public Intent() { }

    public Intent(string? action) => Action = action;

    public string? Action { get; }
    public string? Package { get; private set; }
    public ComponentName? Component { get; private set; }

    public Intent SetPackage(string? packageName)
    {
        Package = packageName;
        return this;
    }

    public Intent SetComponent(ComponentName? component)
    {
        Component = component;
        return this;
    }
}
