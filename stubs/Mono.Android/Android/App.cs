// Stand-in for Android.App of Mono.Android (android.app.Application, Activity and the manifest attributes).
using Android.Content;
using Android.Content.PM;
using Android.Runtime;

namespace Android.App;

/// <summary>The process's application object; its static Context is the application context.</summary>
public class Application : Context
{
    static Application? s_current;

    public Application() => s_current = this;

    protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) => s_current = this;

    /// <summary>The application context, i.e. the Application the device created last.</summary>
    public static Context Context => s_current ?? throw new InvalidOperationException("No Application has been created.");

    internal static void Forget() => s_current = null;
}

/// <summary>A screen of the app. Lifecycle owner so the camera can be bound to it as AndroidX's ComponentActivity allows.</summary>
public class Activity : Context, AndroidX.Lifecycle.ILifecycleOwner
{
    // The stand-in runs one activity at a time, so the one created last is the current one.
    public Activity() => StandIn.Device.CurrentActivity = this;

    protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) =>
        StandIn.Device.CurrentActivity = this;

    public Views.Window? Window { get; } = new();
}

/// <summary>Declares an activity in the manifest; the package manager reads it as a component.</summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class ActivityAttribute : Attribute
{
    public string? Name { get; set; }
    public string? Theme { get; set; }
    public bool MainLauncher { get; set; }
    public LaunchMode LaunchMode { get; set; }
    public ConfigChanges ConfigurationChanges { get; set; }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ApplicationAttribute : Attribute;

public enum LaunchMode
{
    Multiple = 0,
    SingleTop = 1,
}
