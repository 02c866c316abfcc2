/*
 * Opens the shared printer picker and turns the chosen printer's Bluetooth device into a result
 * that also carries the remember-device choice.
 */
using DranoRen.Models;

namespace DranoRen.Services.BluetoothService;

public class BluetoothDevicePickerService : IBluetoothDevicePickerService
{
    public async Task<BluetoothDevicePickerResult?> PickDeviceAsync()
    {
        PrinterPickerResult? printerPickerResult = await AppShell.PrinterPickerViewModel.ShowPickerAsync();

        BluetoothDeviceInfo? device = printerPickerResult?.SelectedPrinter.BluetoothDevice;
        // Null covers both a dismissed picker and a printer without a Bluetooth device.
        if (device == null)
            return null;

        return new BluetoothDevicePickerResult()
        {
            Device = device,
            RememberDevice = printerPickerResult!.RememberDevice
        };
    }
}
