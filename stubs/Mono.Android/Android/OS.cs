// Stand-in for Android.OS of Mono.Android (Bundle, Handler, HandlerThread, Looper, Message, Messenger,
// IBinder, Build, CancellationSignal, ParcelFileDescriptor, ThreadPriority). Loopers are real threads
// with message queues; a Messenger's binder reaches its Handler directly since all runs in one process.
using System.Collections.Concurrent;

namespace Android.OS;

/// <summary>A map of typed values; kept as plain objects since nothing crosses a process here.</summary>
public sealed class Bundle : Java.Lang.Object
{
    readonly ConcurrentDictionary<string, object?> _values = new();

    public void PutInt(string? key, int value) => _values[key ?? ""] = value;
    public void PutBoolean(string? key, bool value) => _values[key ?? ""] = value;
    public void PutByteArray(string? key, byte[]? value) => _values[key ?? ""] = value;
    public void PutBinder(string? key, IBinder? value) => _values[key ?? ""] = value;

    public bool GetBoolean(string? key) => _values.GetValueOrDefault(key ?? "") is true;
    public byte[]? GetByteArray(string? key) => _values.GetValueOrDefault(key ?? "") as byte[];
    public IBinder? GetBinder(string? key) => _values.GetValueOrDefault(key ?? "") as IBinder;
}

/// <summary>The handle to a remote object, here a Messenger's handler.</summary>
public interface IBinder;

/// <summary>A message for a Handler; ReplyTo and Data travel with it.</summary>
public sealed class Message : Java.Lang.Object
{
    public int What { get; set; }
    public int Arg1 { get; set; }
    public int Arg2 { get; set; }
    public Messenger? ReplyTo { get; set; }

    Bundle? _data;

    /// <summary>Created empty on first read, as Android's getData does.</summary>
    public Bundle Data
    {
        get => _data ??= new Bundle();
        set => _data = value;
    }

    internal Handler? Target { get; set; }

    public static Message Obtain() => new();

    public static Message Obtain(Handler? h, int what, int arg1, int arg2) =>
        new() { Target = h, What = what, Arg1 = arg1, Arg2 = arg2 };
}

/// <summary>A thread's message queue; Loop runs the queue's messages on that thread until Quit.</summary>
public sealed class Looper : Java.Lang.Object
{
    readonly BlockingCollection<Message> _queue = new();

    internal Looper() { }

    internal bool Enqueue(Message message)
    {
        try
        {
            return _queue.TryAdd(message);
        }
        catch (InvalidOperationException)
        {
            // Android drops messages sent to a looper that quit and reports false.
            return false;
        }
    }

    internal void Loop()
    {
        foreach (var message in _queue.GetConsumingEnumerable())
            message.Target?.DispatchMessage(message);
    }

    public void Quit() => _queue.CompleteAdding();
}

/// <summary>Handles the messages sent to it on its looper's thread.</summary>
public class Handler : Java.Lang.Object
{
    readonly Looper _looper;
    readonly ICallback? _callback;

    public interface ICallback
    {
        bool HandleMessage(Message msg);
    }

    public Handler(Looper looper, ICallback? callback)
    {
        _looper = looper;
        _callback = callback;
    }

    public bool SendMessage(Message msg)
    {
        msg.Target = this;
        return _looper.Enqueue(msg);
    }

    internal void DispatchMessage(Message msg) => _callback?.HandleMessage(msg);
}

/// <summary>A thread that runs a looper.</summary>
public class HandlerThread : Java.Lang.Object
{
    readonly Thread _thread;
    readonly Looper _looper = new();
    bool _started;

    // The priority is the thread's Linux nice value on Android; managed threads here keep the default.
    public HandlerThread(string name, int priority)
    {
        _thread = new Thread(_looper.Loop) { Name = name, IsBackground = true };
    }

    public void Start()
    {
        _started = true;
        _thread.Start();
    }

    /// <summary>The thread's looper; null before Start, as on Android.</summary>
    public Looper? Looper => _started ? _looper : null;

    public bool Quit()
    {
        _looper.Quit();
        return true;
    }
}

/// <summary>Sends messages to a Handler, possibly in another app, through its binder.</summary>
public sealed class Messenger : Java.Lang.Object
{
    readonly MessengerBinder _binder;

    public Messenger(Handler target) => _binder = new MessengerBinder(target);

    public Messenger(IBinder target) =>
        _binder = target as MessengerBinder ?? throw new ArgumentException("The binder is not a Messenger's.", nameof(target));

    public IBinder Binder => _binder;

    // A handler whose looper quit drops the message silently, as Android's Messenger does.
    public void Send(Message message) => _binder.Target.SendMessage(message);

    sealed class MessengerBinder(Handler target) : Java.Lang.Object, IBinder
    {
        public Handler Target { get; } = target;
    }
}

public enum ThreadPriority
{
    UrgentAudio = -19,
}

public enum BuildVersionCodes
{
    S = 31,
    UpsideDownCake = 34,
}

public static class Build
{
    public static class VERSION
    {
        /// <summary>The stand-in device runs Android 14.</summary>
        public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
    }
}

public sealed class CancellationSignal : Java.Lang.Object
{
    // Nobody cancels a print job on the stand-in device.
    public bool IsCanceled => false;
}

/// <summary>An open file handed to another component, here a file under the device's data folder.</summary>
public sealed class ParcelFileDescriptor : Java.Lang.Object
{
    internal ParcelFileDescriptor(string path) => FileDescriptor = new Java.IO.FileDescriptor(path);

    public Java.IO.FileDescriptor FileDescriptor { get; }
}
