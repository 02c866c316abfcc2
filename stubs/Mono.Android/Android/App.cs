// Stand-in for Android.App of Mono.Android (android.app.Application, Activity and the manifest attributes).
using Android.Content;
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
}

/// <summary>A screen of the app. Lifecycle owner so the camera can be bound to it as AndroidX's ComponentActivity allows.</summary>
public class Activity : Context, AndroidX.Lifecycle.ILifecycleOwner
{
    public Activity() { }

    protected Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
}
