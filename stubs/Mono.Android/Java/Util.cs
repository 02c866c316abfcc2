// Stand-in for the Java.Util binding of Mono.Android (java.util.UUID, java.util.concurrent.Executor).
namespace Java.Util
{
    /// <summary>A 128-bit id, e.g. the Bluetooth serial port profile's service id.</summary>
    public sealed class UUID : Java.Lang.Object
    {
        readonly Guid _value;

        UUID(Guid value) => _value = value;

        public static UUID FromString(string name) => new(Guid.Parse(name));

        public override string ToString() => _value.ToString();
    }
}

namespace Java.Util.Concurrent
{
    public interface IExecutor
    {
        void Execute(Java.Lang.IRunnable command);
    }
}
