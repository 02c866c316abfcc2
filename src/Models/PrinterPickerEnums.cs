/*
 * Printer kinds and the steps of the printer picking flow.
 */
namespace DranoRen.Models
{
    public enum PrinterType
    {
        Bluetooth,
        SystemPrinter
    }

    public enum PrinterPickerStep
    {
        MethodSelection,
        BluetoothDevicePicker
    }
}
