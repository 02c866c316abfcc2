namespace DranoRen.Services;

/// <summary>
/// Reads the values the payment service keeps per device, so it can tell which hardware and app
/// version each device runs.
/// </summary>
public class DeviceInfoService : IDeviceInfoService
{
    public string Manufacturer => DeviceInfo.Current.Manufacturer;

    public string SystemVersion => DeviceInfo.Current.VersionString;

    public string AppVersion => AppInfo.Current.VersionString;

    public string GetPlatformSpecificDeviceId()
    {
#if ANDROID
        // The Android id stays the same across app updates and restarts of the device, so the
        // service sees one device rather than a new one after each update.
        var context = global::Android.App.Application.Context;
        return global::Android.Provider.Settings.Secure.GetString(
            context.ContentResolver, global::Android.Provider.Settings.Secure.AndroidId) ?? string.Empty;
#else
        return string.Empty;
#endif
    }
}
