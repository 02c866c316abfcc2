/*
 * Name and address of a Bluetooth device; ToString shows both as "Name (Address)".
 */
namespace DranoRen.Models
{
    public class BluetoothDeviceInfo
    {
        public string Name { get; init; } = string.Empty;
        public string Address { get; init; } = string.Empty;

        public override string ToString() => $"{Name} ({Address})";
    }
}
