// Stand-in for MAUI's Android Platform class (Microsoft.Maui.ApplicationModel.Platform): the
// current activity comes from the stand-in device; MAUI's plain build has no CurrentActivity.
namespace Microsoft.Maui.ApplicationModel;

public static class Platform
{
    public static Android.App.Activity? CurrentActivity => Android.StandIn.Device.CurrentActivity;
}
