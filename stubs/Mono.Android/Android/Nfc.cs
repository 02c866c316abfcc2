// Stand-in for Android.Nfc of Mono.Android (android.nfc.NfcAdapter reader mode and Tag).
using Android.App;
using Android.Content;
using Android.OS;
using Device = Android.StandIn.Device;

namespace Android.Nfc;

/// <summary>The device's NFC controller; absent or switched off as the device is set up.</summary>
public sealed class NfcAdapter : Java.Lang.Object
{
    static readonly NfcAdapter s_adapter = new();
    static IReaderCallback? s_readerCallback;

    NfcAdapter() { }

    public interface IReaderCallback
    {
        void OnTagDiscovered(Tag? tag);
    }

    /// <summary>Null when the device has no NFC.</summary>
    public static NfcAdapter? GetDefaultAdapter(Context? context) => Device.NfcPresent ? s_adapter : null;

    public bool IsEnabled => Device.NfcEnabled;

    public void EnableReaderMode(Activity? activity, IReaderCallback? callback, NfcReaderFlags flags, Bundle? extras) =>
        s_readerCallback = callback;

    public void DisableReaderMode(Activity? activity) => s_readerCallback = null;

    /// <summary>Hands a tag to the reader-mode callback on a binder thread; false if no reader is listening.</summary>
    internal static bool Discover(byte[] uid)
    {
        var callback = s_readerCallback;
        if (!Device.NfcPresent || !Device.NfcEnabled || callback == null)
            return false;
        Task.Run(() => callback!.OnTagDiscovered(new Tag(uid)));
        return true;
    }

    internal static void Reset() => s_readerCallback = null;
}

public sealed class Tag : Java.Lang.Object
{
    readonly byte[] _id;

    internal Tag(byte[] id) => _id = id;

    public byte[]? GetId() => (byte[])_id.Clone();
}

[Flags]
public enum NfcReaderFlags
{
    NfcA = 0x1,
    SkipNdefCheck = 0x80,
}
