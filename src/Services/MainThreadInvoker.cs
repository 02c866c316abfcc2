namespace DranoRen.Services;

/// <summary>
/// Single place through which view models and services reach the UI thread, so callers on timer,
/// HTTP or card-reader threads never touch bindable state directly.
/// </summary>
public static class MainThreadInvoker
{
    /// <summary>
    /// Runs the work on the main thread and completes when it has finished there, so callers can
    /// await a dialog or an update that has to happen on the UI thread.
    /// </summary>
    public static Task InvokeAsync(Func<Task> action)
    {
        return MainThread.InvokeOnMainThreadAsync(action);
    }

    /// <summary>
    /// Queues the work on the main thread without waiting; on the main thread itself it runs at
    /// once.
    /// </summary>
    public static void BeginInvoke(Action action)
    {
        MainThread.BeginInvokeOnMainThread(action);
    }
}
