// Stand-in for MAUI Essentials' Android runtime permissions (Microsoft.Maui.ApplicationModel.Permissions):
// the device's user grants or denies every request as the stand-in device is set up.
namespace Microsoft.Maui.ApplicationModel;

public static class Permissions
{
    public abstract class BasePermission
    {
    }

    public sealed class Camera : BasePermission
    {
    }

    /// <summary>BLUETOOTH_CONNECT on Android 12 and later.</summary>
    public sealed class Bluetooth : BasePermission
    {
    }

    public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() => Answer();

    public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new() => Answer();

    static Task<PermissionStatus> Answer() =>
        Task.FromResult(Android.StandIn.Device.GrantPermissions ? PermissionStatus.Granted : PermissionStatus.Denied);
}
