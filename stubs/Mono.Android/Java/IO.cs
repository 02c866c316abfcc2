// Stand-in for the Java.IO binding of Mono.Android (java.io.FileDescriptor, OutputStream, FileOutputStream).
namespace Java.IO;

/// <summary>An open file of the device; here the path of a file under the device's data folder.</summary>
public sealed class FileDescriptor : Java.Lang.Object
{
    internal FileDescriptor(string path) => Path = path;

    internal string Path { get; }
}

public abstract class OutputStream : Java.Lang.Object
{
    public abstract void Write(byte[] buffer, int offset, int count);

    public virtual void Flush() { }

    public virtual void Close() { }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
            Close();
        base.Dispose(disposing);
    }
}

/// <summary>Writes to the file behind a descriptor, replacing what it held.</summary>
public sealed class FileOutputStream(FileDescriptor fd) : OutputStream
{
    readonly FileStream _file = new(fd.Path, FileMode.Create, FileAccess.Write);

    public override void Write(byte[] buffer, int offset, int count) => _file.Write(buffer, offset, count);

    public override void Flush() => _file.Flush();

    public override void Close() => _file.Dispose();
}
