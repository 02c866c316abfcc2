namespace DranoRen.Services;

/// <summary>
/// Service for sending device information updates to the API.
/// </summary>
public interface IDeviceInfoUpdateService
{
    /// <summary>
    /// Sends device information update to the API.
    /// </summary>
    /// <param name="ct">Cancellation token.</param>
    /// <returns>Task that completes when the update is sent.</returns>
    Task UpdateDeviceInfoAsync(CancellationToken ct = default);

    /// <summary>
    /// Resumes periodic device information updates.
    /// </summary>
    void ResumeUpdates();

    /// <summary>
    /// Stops periodic device information updates.
    /// </summary>
    void PauseUpdates();
}
