// Stand-in for Android.Runtime of Mono.Android (JNI handle ownership, the Java stream wrapper).
namespace Android.Runtime;

public enum JniHandleOwnership
{
    DoNotTransfer = 0,
    TransferLocalRef = 1,
    TransferGlobalRef = 2,
}

/// <summary>A .NET Stream that writes into a Java OutputStream.</summary>
public sealed class OutputStreamInvoker(Java.IO.OutputStream stream) : Stream
{
    /// <summary>
    /// This stub stores a null stream as given, unlike Mono.Android, whose constructor throws
    /// ArgumentNullException for it.
    /// </summary>
    public Java.IO.OutputStream BaseOutputStream { get; } = stream;

    public override bool CanRead => false;
    public override bool CanSeek => false;
    public override bool CanWrite => true;
    public override long Length => throw new NotSupportedException();
    public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

    public override void Write(byte[] buffer, int offset, int count) => BaseOutputStream.Write(buffer, offset, count);

    public override void Flush() => BaseOutputStream.Flush();

    public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
    public override void SetLength(long value) => throw new NotSupportedException();

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            BaseOutputStream.Close();
        base.Dispose(disposing);
    }
}
