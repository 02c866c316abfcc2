/*
 * Contract for Bluetooth state, paired device listing and permission checks.
 */
using DranoRen.Models;

namespace DranoRen.Services.BluetoothService;

public interface IBluetoothDiscoveryService
{
    bool IsBluetoothEnabled();

    Task<List<BluetoothDeviceInfo>> GetPairedDevicesAsync();

    Task<bool> EnsurePermissionsAsync();
}
