using DranoRen.Models;

namespace DranoRen.Services;

/// <summary>
/// Service for the app's theme and themed images.
/// </summary>
public interface IThemeService
{
    ImageSource AppBarImage { get; }

    ImageSource NfcCardImage { get; }

    ImageSource AuthCardImage { get; }

    ImageSource SplashImage { get; }

    MaintenanceConfiguration MaintenanceConfig { get; }

    /// <summary>
    /// Loads the stored theme so it can be applied before fresh configuration arrives.
    /// </summary>
    void LoadPersistedTheme();

    void ApplyStatusBarColor();

    void UpdateTheme();

    /// <summary>
    /// Fetches the theme now, without waiting until an update is due.
    /// </summary>
    void ForceUpdateTheme();
}
