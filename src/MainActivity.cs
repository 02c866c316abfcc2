/*
 * Declares the launcher activity hosting the MAUI app, starting under the splash theme.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Microsoft.Maui;
using ZXing.Net.Maui.Controls;

namespace DranoRen
{
    /// <summary>
    /// The listed configuration changes are handled in place rather than recreating the activity,
    /// and SingleTop reuses an instance already on top.
    /// </summary>
    [Activity(Name = "com.telnetra.merchantapp.MainActivity", Theme = "@style/Maui.SplashTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize | ConfigChanges.Density)]
    public class MainActivity : MauiAppCompatActivity
    {
    }
}
