/*
 * Sends receipt text to a paired Bluetooth printer over an RFCOMM socket. PrintToDeviceAsync turns
 * the text into bytes with EscPosEncoder.Encode and runs the blocking send on a thread-pool
 * thread. SendToPrinter looks up the target among the bonded devices by address, connects on the
 * SppUuid service record, writes all the bytes and closes the socket on every path. Failures are
 * logged and rethrown to the caller.
 */
using Android.Bluetooth;
using Java.Util;
using Microsoft.Extensions.Logging;
using DranoRen.Models;
using DranoRen.Services.PrintService;
using Android.App;

namespace DranoRen.Platforms.Android.Services.PrintService;

public class BluetoothPrinter
{
    // Serial Port Profile UUID (standard for Bluetooth printers)
    private static readonly UUID SppUuid = UUID.FromString("00001101-0000-1000-8000-00805f9b34fb");

    private readonly ILogger<BluetoothPrinter> _logger;

    public BluetoothPrinter(ILogger<BluetoothPrinter> logger)
    {
        _logger = logger;
    }

    public async Task PrintToDeviceAsync(string receiptText, BluetoothDeviceInfo device)
    {
        // Null or empty text throws before any encoding or Bluetooth work starts.
        ArgumentException.ThrowIfNullOrEmpty(receiptText);

        var escPosData = EscPosEncoder.Encode(receiptText);

        // BluetoothSocket.Connect blocks, so the whole send runs off the calling thread;
        // exceptions from it surface when this task is awaited.
        await Task.Run(() => SendToPrinter(device, escPosData));
    }

    private void SendToPrinter(BluetoothDeviceInfo targetDevice, byte[] escPosData)
    {
        BluetoothSocket? socket = null;

        try
        {
            var androidDevice = FindAndroidDevice(targetDevice.Address);
            if (androidDevice == null)
            {
                throw new InvalidOperationException(
                    $"Bluetooth device with address {targetDevice.Address} not found in bonded devices");
            }

            _logger.LogInformation("{Method}: Connecting to {Name} ({Address})",
                nameof(SendToPrinter), targetDevice.Name, targetDevice.Address);

            socket = androidDevice.CreateRfcommSocketToServiceRecord(SppUuid)
                ?? throw new InvalidOperationException("Failed to create RFCOMM socket");

            // Blocks until connected or throws an IOException, which the catch below logs and
            // rethrows.
            socket.Connect();

            if (!socket.IsConnected)
            {
                throw new InvalidOperationException("Failed to establish RFCOMM connection");
            }

            _logger.LogDebug("{Method}: Connected, sending {Bytes} bytes", nameof(SendToPrinter), escPosData.Length);

            socket.OutputStream!.Write(escPosData, 0, escPosData.Length);
            // Flush pushes out any buffered bytes before the socket is closed in finally.
            socket.OutputStream.Flush();

            _logger.LogInformation("{Method}: Receipt sent successfully to {Name}", nameof(SendToPrinter), targetDevice.Name);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "{Method}: Error printing to Bluetooth device {Name} ({Address})",
                nameof(SendToPrinter), targetDevice.Name, targetDevice.Address);
            throw;
        }
        finally
        {
            // Errors while closing are only logged, so they never replace an exception that is
            // already propagating.
            try
            {
                socket?.Close();
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "{Method}: Error closing Bluetooth socket", nameof(SendToPrinter));
            }
        }
    }

    private static BluetoothDevice? FindAndroidDevice(string macAddress)
    {
        var bluetoothAdapter = (global::Android.App.Application.Context.GetSystemService(global::Android.Content.Context.BluetoothService)
            as BluetoothManager)?.Adapter;

        if (bluetoothAdapter == null) return null;

        var bondedDevices = bluetoothAdapter.BondedDevices;
        if (bondedDevices == null) return null;

        // This is an exact, case-sensitive string match on the stored address; the result is null
        // when the adapter, the bonded set or a match is missing.
        return bondedDevices.FirstOrDefault(d => d.Address == macAddress);
    }
}
