// Stand-in for the Android main thread's looper as MAUI's Android layer uses it (Microsoft.Maui.Dispatching
// over android.os.Looper.getMainLooper): one thread that runs posted work in order, with the
// SynchronizationContext, IDispatcher and MainThread hooks MAUI needs on it.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace Microsoft.Maui;

/// <summary>
/// The app's UI thread. Everything MAUI does (creating pages, bindings, lifecycle, continuations of
/// awaits started on it) runs here, one item at a time, as on Android's main looper.
/// </summary>
public sealed class MainLoop : SynchronizationContext
{
    readonly BlockingCollection<(SendOrPostCallback Callback, object? State)> _queue = new();
    readonly Thread _thread;
    int _pending;
    long _executed;
    long _lastActivity = Environment.TickCount64;

    public static MainLoop? Current { get; private set; }

    /// <summary>Raised on the loop's thread when posted work throws; Android would end the app here.</summary>
    public event Action<Exception>? UnhandledException;

    MainLoop()
    {
        _thread = new Thread(Run) { IsBackground = true, Name = "main" };
        _thread.Start();
    }

    /// <summary>
    /// Starts the main loop and makes it MAUI's dispatcher and main thread. A new start (the device
    /// restarting the app in the same process) replaces the previous loop, which is ended.
    /// </summary>
    public static MainLoop Start()
    {
        Current?.Quit();
        var loop = new MainLoop();
        Current = loop;
        DispatcherProvider.SetCurrent(new LoopDispatcherProvider(loop));
        SetMainThreadHooks(loop);
        return loop;
    }

    // MainThread's plain build throws until a platform hands it these two delegates (internal API).
    static void SetMainThreadHooks(MainLoop loop)
    {
        var set = typeof(Microsoft.Maui.ApplicationModel.MainThread).GetMethod("SetCustomImplementation",
            System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
        set?.Invoke(null, new object[] { (Func<bool>)(() => loop.IsLoopThread), (Action<Action>)(a => loop.Post(a)) });
    }

    public bool IsLoopThread => Thread.CurrentThread == _thread;

    /// <summary>How many posted items have run; a change shows the app reacted to something.</summary>
    public long Executed => Interlocked.Read(ref _executed);

    /// <summary>True when nothing is queued or running and nothing has run for <paramref name="quiet"/>.</summary>
    public bool IsIdle(TimeSpan quiet) =>
        Volatile.Read(ref _pending) == 0 && Environment.TickCount64 - Interlocked.Read(ref _lastActivity) >= quiet.TotalMilliseconds;

    public void Post(Action action) => Post(_ => action(), null);

    public override void Post(SendOrPostCallback d, object? state)
    {
        Interlocked.Increment(ref _pending);
        Interlocked.Exchange(ref _lastActivity, Environment.TickCount64);
        // After Quit (the app was closed) late work from its timers and tasks is dropped.
        if (_queue.IsAddingCompleted || !TryAdd(d, state))
            Interlocked.Decrement(ref _pending);
    }

    bool TryAdd(SendOrPostCallback d, object? state)
    {
        try { return _queue.TryAdd((d, state)); }
        catch (InvalidOperationException) { return false; }
    }

    public override void Send(SendOrPostCallback d, object? state)
    {
        if (IsLoopThread)
            d(state);
        else
            Invoke(() => d(state));
    }

    /// <summary>Runs <paramref name="action"/> on the loop and waits for it, passing its exception on.</summary>
    public void Invoke(Action action) => Invoke(() => { action(); return true; });

    public T Invoke<T>(Func<T> func)
    {
        if (IsLoopThread)
            return func();
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Post(() =>
        {
            try { done.SetResult(func()); }
            catch (Exception ex) { done.SetException(ex); }
        });
        return done.Task.GetAwaiter().GetResult();
    }

    public void PostDelayed(TimeSpan delay, Action action)
    {
        if (delay <= TimeSpan.Zero)
        {
            Post(action);
            return;
        }
        // The work counts as pending while it waits, so the device does not call the app settled
        // in between (a short delay before navigating is common in UI code).
        Interlocked.Increment(ref _pending);
        Timer? timer = null;
        timer = new Timer(_ =>
        {
            timer!.Dispose();
            Post(action);
            Interlocked.Decrement(ref _pending);
        });
        timer.Change(delay, Timeout.InfiniteTimeSpan);
    }

    public void Quit() => _queue.CompleteAdding();

    public override SynchronizationContext CreateCopy() => this;

    void Run()
    {
        SetSynchronizationContext(this);
        foreach (var (callback, state) in _queue.GetConsumingEnumerable())
        {
            try
            {
                callback(state);
            }
            catch (Exception ex)
            {
                if (UnhandledException is { } handler)
                    handler(ex);
                else
                    Console.Error.WriteLine($"Unhandled exception on the main thread: {ex}");
            }
            finally
            {
                Interlocked.Exchange(ref _lastActivity, Environment.TickCount64);
                Interlocked.Increment(ref _executed);
                Interlocked.Decrement(ref _pending);
            }
        }
    }

    sealed class LoopDispatcherProvider(MainLoop loop) : IDispatcherProvider
    {
        readonly LoopDispatcher _dispatcher = new(loop);

        // Every thread gets the main dispatcher: elements made on a worker still update on the UI thread.
        public IDispatcher? GetForCurrentThread() => _dispatcher;
    }

    sealed class LoopDispatcher(MainLoop loop) : IDispatcher
    {
        public bool IsDispatchRequired => !loop.IsLoopThread;

        public bool Dispatch(Action action)
        {
            loop.Post(action);
            return true;
        }

        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            loop.PostDelayed(delay, action);
            return true;
        }

        public IDispatcherTimer CreateTimer() => new LoopTimer(loop);
    }

    sealed class LoopTimer(MainLoop loop) : IDispatcherTimer
    {
        Timer? _timer;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => _timer != null;
        public event EventHandler? Tick;

        public void Start()
        {
            Stop();
            var interval = Interval <= TimeSpan.Zero ? TimeSpan.FromMilliseconds(1) : Interval;
            _timer = new Timer(_ => loop.Post(OnTick), null, interval, IsRepeating ? interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }

        void OnTick()
        {
            if (_timer == null)
                return;
            if (!IsRepeating)
                Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
