// Stand-in for Android.Content of Mono.Android (android.content.Context, Intent, ComponentName, service binding).
using Android.Runtime;

namespace Android.Content;

/// <summary>Access to the device's system services and package information.</summary>
public abstract class Context : Java.Lang.Object
{
    protected Context() { }

    protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
}
