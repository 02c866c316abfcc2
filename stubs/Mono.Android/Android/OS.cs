// Stand-in for Android.OS of Mono.Android (Bundle, Handler, Looper, Message, Messenger, Build, ...).
namespace Android.OS;

/// <summary>A map of typed values; kept as plain objects since nothing crosses a process here.</summary>
public sealed class Bundle : Java.Lang.Object
{
    readonly Dictionary<string, object?> _values = new();

    public void PutInt(string? key, int value) => _values[key ?? ""] = value;
}
