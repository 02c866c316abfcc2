using CommunityToolkit.Mvvm.ComponentModel;

namespace DranoRen.ViewModels;

/// <summary>
/// Provides a base class for view models that support validation and tracking of asynchronous operation state.
/// </summary>
/// <remarks>Derived classes can override lifecycle and busy state methods to respond to changes in the
/// object's state. The busy state supports concurrent asynchronous operations, with busy state tracking and thread
/// safety guaranteed. This class is typically used in MVVM scenarios where long-running or cancellable operations
/// require UI feedback and validation support.</remarks>
public abstract partial class ViewModelValidatorBase : ObservableValidator
{
    /// <summary>
    /// Same busy tracking as ViewModelBase, here on top of ObservableValidator; changes to one
    /// should be made in both. IsBusy is true while this count of running IsBusyForAsync calls is
    /// above zero.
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
    /// <param name="isBusy">A value indicating whether the object is busy and not available for additional operations. Set to <see
    /// langword="true"/> if the object is busy; otherwise, <see langword="false"/> if it is available.</param>
    protected virtual void OnIsBusyStateChanged(bool isBusy)
    {
        // Override in derived classes if needed.
    }

    /// <summary>
    /// Executes the specified asynchronous operation while indicating that the object is busy.
    /// </summary>
    /// <remarks>This method allows concurrent busy operations to be tracked, with thread safety guaranteed
    /// through atomic updates. Any derived object should override the <see cref="OnIsBusyStateChanged"/> method to respond to busy state
    /// updates.</remarks>
    /// <param name="unitOfWork">A function that returns a Task representing the asynchronous operation to perform. The function receives a
    /// CancellationToken to support cancellation.</param>
    /// <param name="ct">A CancellationToken that can be used to cancel the operation.</param>
    /// <returns>A task that represents the asynchronous operation.</returns>
    protected async Task IsBusyForAsync(Func<CancellationToken, Task> unitOfWork, CancellationToken ct = default)
    {
        // The token is optional here, unlike in ViewModelBase. The count is taken before the work
        // starts, so overlapping calls keep IsBusy true until the last one finishes: 1, 2, 1, then
        // 0.
        Interlocked.Increment(ref _isBusyCounter);
        
        UpdateIsBusyState();
        
        try
        {
            await unitOfWork(ct);
        }
        finally
        {
            // In finally so a throwing or canceled unit of work still releases its count;
            // otherwise IsBusy would never return to false.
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
        // Task.Run's token only keeps the work from starting. Once it runs, cpuIntensiveWork has
        // to observe the token on its own. The busy state lasts until that background task
        // completes.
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
            // IsBusy follows the counter only. It is set on whichever thread runs this, which after an
            // await may differ from the caller's.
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
