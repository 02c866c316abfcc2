/*
 * Contract for letting the user pick a Bluetooth device asynchronously.
 */
using DranoRen.Models;

namespace DranoRen.Services.BluetoothService;

public interface IBluetoothDevicePickerService
{
    Task<BluetoothDevicePickerResult> PickDeviceAsync();
}
