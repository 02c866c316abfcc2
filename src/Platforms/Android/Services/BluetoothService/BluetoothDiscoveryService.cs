using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Microsoft.Extensions.Logging;
using DranoRen.Models;
using DranoRen.Services.BluetoothService;
using Microsoft.Maui.ApplicationModel;

namespace DranoRen.Platforms.Android.Services.BluetoothService;

// Enumerates the user's *paired* Bluetooth devices via BluetoothAdapter.BondedDevices.
// Pairing itself happens in Android's system settings — we only list what's
// already bonded so the user can pick a printer. Bluetooth discovery (the scan for new
// devices) is not exposed here.
public class BluetoothDiscoveryService : IBluetoothDiscoveryService
{
    private readonly ILogger<BluetoothDiscoveryService> _logger;

    public BluetoothDiscoveryService(ILogger<BluetoothDiscoveryService> logger)
    {
        _logger = logger;
    }

    public bool IsBluetoothEnabled()
    {
        var adapter = GetBluetoothAdapter();
        return adapter != null && adapter.IsEnabled;
    }

    /// <summary>
    /// Never returns null. The list is empty when permission is denied, the adapter is missing or
    /// off, or nothing is bonded.
    /// </summary>
    public async Task<List<BluetoothDeviceInfo>> GetPairedDevicesAsync()
    {
        var devices = new List<BluetoothDeviceInfo>();

        // BLUETOOTH_CONNECT is required on API 31+ to read bonded devices;
        // request it here if it has not been granted yet.
        if (!await EnsurePermissionsAsync())
        {
            _logger.LogWarning("Bluetooth permissions not granted — cannot enumerate paired devices");
            // The adapter is not queried without the permission, so nothing is enumerated here.
            return devices;
        }

        var adapter = GetBluetoothAdapter();
        if (adapter == null || !adapter.IsEnabled)
        {
            _logger.LogWarning("Bluetooth adapter is not available or not enabled");
            return devices;
        }

        var bondedDevices = adapter.BondedDevices;
        if (bondedDevices == null) return devices;

        foreach (var device in bondedDevices)
        {
            // Only devices still in the bonded state are listed.
            if (device.BondState == Bond.Bonded)
            {
                devices.Add(new BluetoothDeviceInfo
                {
                    Name = device.Name ?? "Unbekanntes Gerät",
                    Address = device.Address ?? string.Empty
                });
                _logger.LogDebug("Found paired device: {Name} ({Address})", device.Name, device.Address);
            }
        }

        _logger.LogInformation("Found {Count} paired Bluetooth devices", devices.Count);
        return devices;
    }

    public async Task<bool> EnsurePermissionsAsync()
    {
        // Pre-S, BLUETOOTH normal permission (granted at install) is sufficient.
        if ((int)global::Android.OS.Build.VERSION.SdkInt < (int)BuildVersionCodes.S)
            return true;

        // On API 31+, asking for the permission shows a system dialog the first time; later calls
        // only check the status.
        var status = await Permissions.CheckStatusAsync<Permissions.Bluetooth>();
        if (status != PermissionStatus.Granted)
        {
            _logger.LogInformation("Requesting BLUETOOTH_CONNECT permission");
            status = await Permissions.RequestAsync<Permissions.Bluetooth>();
        }

        return status == PermissionStatus.Granted;
    }

    private static BluetoothAdapter? GetBluetoothAdapter()
    {
        // Null on devices without Bluetooth hardware.
        return (global::Android.App.Application.Context.GetSystemService(Context.BluetoothService) as BluetoothManager)?.Adapter;
    }
}
