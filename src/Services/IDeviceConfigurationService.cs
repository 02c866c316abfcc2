namespace DranoRen.Services;

/// <summary>
/// Service for fetching and managing device configuration from the server.
/// </summary>
public interface IDeviceConfigurationService
{
    /// <summary>
    /// Fetches device configuration from the server.
    /// </summary>
    /// <param name="ct">Cancellation token.</param>
    /// <returns>Task that completes when configuration is fetched.</returns>
    Task FetchDeviceConfigurationAsync(CancellationToken ct = default);

    /// <summary>
    /// Resumes periodic updates of device configuration.
    /// </summary>
    void ResumeUpdates();

    /// <summary>
    /// Stops periodic updates of device configuration.
    /// </summary>
    void PauseUpdates();
}
