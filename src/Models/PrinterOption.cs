namespace DranoRen.Models
{
    public class PrinterOption
    {
        public required string Name { get; init; }
        public required string Subtitle { get; init; }
        public required PrinterType Type { get; init; }
        /// <summary>
        /// Null unless this option is tied to a Bluetooth device.
        /// </summary>
        public BluetoothDeviceInfo? BluetoothDevice { get; init; }
    }
}
