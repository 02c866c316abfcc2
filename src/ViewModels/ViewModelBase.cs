using CommunityToolkit.Mvvm.ComponentModel;

namespace DranoRen.ViewModels;

/// <summary>
/// Provides a base class for view models that support busy state tracking and asynchronous operations in a
/// thread-safe manner.
/// </summary>
/// <remarks>The ViewModelBase class is designed for scenarios where multiple asynchronous tasks or operations
/// may occur concurrently, such as in MVVM or application UI frameworks. It ensures that the busy state accurately
/// reflects ongoing operations, even in the presence of concurrent or overlapping tasks. Derived classes can override
/// the lifecycle methods to respond to view availability changes, and use the provided methods to coordinate busy state
/// during long-running or background operations including cancellation support.</remarks>
public abstract partial class ViewModelBase : ObservableObject
{
    /// <summary>
    /// Number of IsBusyForAsync calls still running; IsBusy is true while it is above zero. It is
    /// only changed through Interlocked.
    /// </summary>
    private long _isBusyCounter;

    private readonly object _isBusyLock = new();

    /// <summary>
    /// Holds a value indicating whether the view model is currently busy.
    /// </summary>
    [ObservableProperty]
    private bool _isBusy;

    /// <summary>
    /// Forwards changes of the busy state to <see cref="OnIsBusyStateChanged"/>.
    /// </summary>
    partial void OnIsBusyChanged(bool value)
    {
        OnIsBusyStateChanged(value);
    }

    /// <summary>
    /// Called when the busy state of the view model changes.
    /// </summary>
    /// <remarks>Override this method to respond to changes in the busy state, such as updating UI elements or
    /// triggering logic based on whether the view model is busy. This method is invoked whenever the busy state is
    /// updated.</remarks>
    /// <param name="isBusy">true if the object is now busy; otherwise, false.</param>
    protected virtual void OnIsBusyStateChanged(bool isBusy)
    {
        // Override in derived classes if needed.
    }

    /// <summary>
    /// Executes the specified asynchronous operation while indicating that the current object is busy.
    /// </summary>
    /// <param name="unitOfWork">A function that returns a Task representing the work to be performed while the object is marked as busy.
    /// The function receives a CancellationToken to support cancellation.</param>
    /// <param name="ct">A CancellationToken that can be used to cancel the operation.</param>
    /// <returns>A Task that represents the asynchronous operation.</returns>
    protected async Task IsBusyForAsync(Func<CancellationToken, Task> unitOfWork, CancellationToken ct)
    {
        // Counted before the work starts, so overlapping calls keep IsBusy true until the last one
        // ends. Two calls take the counter to 1, then 2, then 1, and IsBusy turns false only at 0.
        Interlocked.Increment(ref _isBusyCounter);
        
        UpdateIsBusyState();
        
        try
        {
            await unitOfWork(ct);
        }
        finally
        {
            // In finally so a throwing or canceled unit of work still gives back its count.
            // Without it, IsBusy would stay true for good.
            Interlocked.Decrement(ref _isBusyCounter);
            
            UpdateIsBusyState();
        }
    }
    
    /// <summary>
    /// Executes a CPU-intensive asynchronous operation while indicating that the object is busy. Offloads the work to a background thread and allows cancellation.
    /// </summary>
    /// <param name="cpuIntensiveWork">A function that represents the CPU-intensive work to execute. The function receives a cancellation token.</param>
    /// <param name="ct">A cancellation token that can be used to cancel the operation.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    protected async Task IsBusyForLongRunningOperationAsync(Func<CancellationToken, Task> cpuIntensiveWork, CancellationToken ct = default)
    {
        // Task.Run moves the work off the calling thread. Its token only keeps the work from
        // starting; once running, cpuIntensiveWork must watch the token itself. The busy state is
        // held until that task ends.
        await IsBusyForAsync(ct => Task.Run(() => cpuIntensiveWork(ct), ct), ct);
    }
    
    /// <summary>
    /// Updates the busy state of the background operation.
    /// </summary>
    private void UpdateIsBusyState()
    {
        // Under a lock, so a value read before another thread's update is never written after it.
        lock (_isBusyLock)
        {
            // IsBusy is derived here from the counter alone. It is set on whichever thread calls this
            // method, which after an await need not be the caller's.
            var isBusy = Interlocked.Read(ref _isBusyCounter) > 0;
        
            if (IsBusy != isBusy) // avoid redundant updates
            {
                IsBusy = isBusy;
            }
        }
    }

    /// <summary>
    /// Called when the view associated with the view model is about to be displayed.
    /// </summary>
    /// <remarks>Override this method in a derived class to perform actions such as loading data or updating UI
    /// elements when the view becomes visible. This method is typically invoked by the framework when the view model is
    /// assigned to a visible view.</remarks>
    public virtual void OnAppearing()
    {
        // Override in derived classes if needed.
    }
    
    /// <summary>
    /// Called when the view is no longer visible and should release associated resources.
    /// </summary>
    /// <remarks>Override this method to perform cleanup logic when the view disappears, such as pausing
    /// background operations or saving state. This method is typically invoked by the framework when the view is
    /// transitioning out of view.</remarks>
    public virtual void OnDisappearing()
    {
        // Override in derived classes if needed.
    }
}
