// Stand-in for Android.Bluetooth of Mono.Android (BluetoothManager, BluetoothAdapter, paired devices,
// RFCOMM sockets). The paired devices are the device's printers; what a socket writes lands in a file.
using Device = Android.StandIn.Device;

namespace Android.Bluetooth;

public sealed class BluetoothManager : Java.Lang.Object
{
    public BluetoothAdapter? Adapter { get; } = new();
}

public sealed class BluetoothAdapter : Java.Lang.Object
{
    public bool IsEnabled => true;

    public ICollection<BluetoothDevice>? BondedDevices =>
        Device.Printers.Select(p => new BluetoothDevice(p.Name, p.Address)).ToList();
}

public sealed class BluetoothDevice : Java.Lang.Object
{
    internal BluetoothDevice(string name, string address)
    {
        Name = name;
        Address = address;
    }

    public string? Name { get; }
    public string? Address { get; }
    public Bond BondState => Bond.Bonded;

    public BluetoothSocket? CreateRfcommSocketToServiceRecord(Java.Util.UUID? uuid) => new(this);
}

/// <summary>A serial connection to a paired printer: the bytes written are the printer's job, saved on Close.</summary>
public sealed class BluetoothSocket : Java.Lang.Object
{
    readonly BluetoothDevice _device;
    readonly MemoryStream _written = new();

    internal BluetoothSocket(BluetoothDevice device) => _device = device;

    public bool IsConnected { get; private set; }

    public Stream? OutputStream => IsConnected ? _written : null;

    public void Connect()
    {
        if (!Device.Printers.Any(p => p.Address == _device.Address))
            throw new IOException("read failed, socket might closed or timeout");
        IsConnected = true;
    }

    public void Close()
    {
        if (!IsConnected)
            return;
        IsConnected = false;
        if (_written.Length > 0)
        {
            var file = Device.NewOutputFile("bluetooth-" + _device.Name, ".bin");
            File.WriteAllBytes(file, _written.ToArray());
            Device.Output?.Invoke("Gedruckt: " + file);
        }
    }
}

public enum Bond
{
    None = 10,
    Bonding = 11,
    Bonded = 12,
}
