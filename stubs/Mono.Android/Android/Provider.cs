// Stand-in for Android.Provider of Mono.Android (android.provider.Settings.Secure).
using Android.Content;

namespace Android.Provider;

public static class Settings
{
    public static class Secure
    {
        public const string AndroidId = "android_id";

        /// <summary>Only the device's Android id is kept: 16 hex digits made once per data folder.</summary>
        public static string? GetString(ContentResolver? resolver, string? name) =>
            name == AndroidId ? StandIn.Device.AndroidId : null;
    }
}
