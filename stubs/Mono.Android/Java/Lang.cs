// Stand-in for the Java.Lang binding of Mono.Android (java.lang.Object, Runnable, IllegalArgumentException).
namespace Java.Lang;

/// <summary>Base of every bound Java object; here only the managed dispose pattern remains.</summary>
public class Object : IDisposable
{
    public Object() { }

    // Bound types are created from a JNI handle by the runtime; there is no JVM here, so it is unused.
    protected Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing) { }
}

public interface IRunnable
{
    void Run();
}

/// <summary>A Runnable that runs a managed delegate.</summary>
public sealed class Runnable(Action handler) : Object, IRunnable
{
    public void Run() => handler();
}

/// <summary>What Android throws for an argument it refuses, e.g. an unknown component.</summary>
public class IllegalArgumentException(string message) : System.Exception(message);
