using Microsoft.Maui.Graphics;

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

        /// <summary>
        /// Name and subtitle (the Bluetooth address) in one line, so two printers of one name differ.
        /// </summary>
        public string DisplayInfo => string.IsNullOrEmpty(Subtitle) ? Name : $"{Name} ({Subtitle})";

        // The colour box tells the kinds of printer apart.
        public Color TypeColorLight => Type == PrinterType.Bluetooth ? Color.FromArgb("#1976D2") : Color.FromArgb("#757575");

        public Color TypeColorDark => Type == PrinterType.Bluetooth ? Color.FromArgb("#64B5F6") : Color.FromArgb("#BDBDBD");

        /// <summary>
        /// A Bluetooth option whose device is not known yet is still being looked for.
        /// </summary>
        public bool IsSearching => Type == PrinterType.Bluetooth && BluetoothDevice is null;

        /// <summary>
        /// A Bluetooth device without an address cannot be connected to.
        /// </summary>
        public bool IsOfflineOption => BluetoothDevice is { Address: "" };
    }
}
