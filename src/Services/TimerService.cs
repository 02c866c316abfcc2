namespace DranoRen.Services;

/// <summary>
/// Timers behind an interface so periodic work (connectivity, device updates) can be driven
/// without real time in tests.
/// </summary>
public class TimerService : ITimerService
{
    public IDisposable CreateTimer(TimerCallback callback, TimeSpan dueTime, TimeSpan period)
    {
        // The callback runs on a thread-pool thread; UI updates must go through
        // MainThreadInvoker.
        return new Timer(callback, null, dueTime, period);
    }
}
