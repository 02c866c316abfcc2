namespace DranoRen.Services;

/// <summary>
/// Service for retrieving device information.
/// </summary>
public interface IDeviceInfoService
{
    /// <summary>
    /// Gets the device manufacturer.
    /// </summary>
    string Manufacturer { get; }

    /// <summary>
    /// Gets the operating system version.
    /// </summary>
    string SystemVersion { get; }

    /// <summary>
    /// Gets the application version.
    /// </summary>
    string AppVersion { get; }

    /// <summary>
    /// Gets the unique device identifier.
    /// </summary>
    string GetPlatformSpecificDeviceId();
}
