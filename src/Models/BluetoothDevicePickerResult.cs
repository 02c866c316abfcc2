/*
 * Pairs a chosen Bluetooth device with whether to remember it.
 */
namespace DranoRen.Models
{
    public class BluetoothDevicePickerResult
    {
        public required BluetoothDeviceInfo Device { get; init; }
        public required bool RememberDevice { get; init; }
    }
}
