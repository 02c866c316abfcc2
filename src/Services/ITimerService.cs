namespace DranoRen.Services;

/// <summary>
/// Service for creating timers.
/// </summary>
public interface ITimerService
{
    /// <summary>
    /// Creates a timer; disposing the result stops it.
    /// </summary>
    IDisposable CreateTimer(TimerCallback callback, TimeSpan dueTime, TimeSpan period);
}
