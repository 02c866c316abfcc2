using Microsoft.Extensions.Logging;
using Microsoft.Maui.Storage;
using DranoRen.Models;
using DranoRen.Services.PrintService;

namespace DranoRen.Platforms.Android.Services.PrintService;

/// <summary>
/// Aggregate thermal printer service that delegates to the persisted user choice 
/// (Bluetooth vs System Spooler) and remembers the last used printer.
/// </summary>
public class AggregatePrintService : IPrintService
{
    private readonly BluetoothPrinter _bluetoothPrinter;
    private readonly AndroidSystemPrinter _systemPrinter;
    private readonly IPrinterPickerService _printerPickerService;
    private readonly IPreferences _preferences;
    private readonly ILogger<AggregatePrintService> _logger;

    private const string PREF_KEY_PRINTER_TYPE = "aggregate_printer_type";
    private const string PREF_KEY_BT_ADDRESS = "aggregate_bt_address";
    private const string PREF_KEY_BT_NAME = "aggregate_bt_name";

    private const string PRINTER_TYPE_BLUETOOTH = "bluetooth";
    private const string PRINTER_TYPE_SYSTEM = "system_printer";

    public AggregatePrintService(
        BluetoothPrinter bluetoothPrinter,
        AndroidSystemPrinter systemPrinter,
        IPrinterPickerService printerPickerService,
        IPreferences preferences,
        ILogger<AggregatePrintService> logger)
    {
        _bluetoothPrinter = bluetoothPrinter;
        _systemPrinter = systemPrinter;
        _printerPickerService = printerPickerService;
        _preferences = preferences;
        _logger = logger;
    }

    /// <summary>
    /// Checks if any printing capacity is available (always true since System Printer is always available on Android).
    /// </summary>
    public Task<bool> IsAvailableAsync()
    {
        // Bluetooth state is never checked here.
        return Task.FromResult(true);
    }

    /// <summary>
    /// Prints the given receipt text on the user's last-used printer, prompting for choice when required.
    /// </summary>
    public async Task<bool> PrintAsync(string receiptText, bool forceDeviceSelection = false)
    {
        // Throws for null or empty text before any preference is read or cleared.
        ArgumentException.ThrowIfNullOrEmpty(receiptText);

        // 1. Check if we can immediately use a previously stored printer choice
        if (!forceDeviceSelection)
        {
            // An empty or unrecognised stored value falls through to the picker.
            var storedType = _preferences.Get(PREF_KEY_PRINTER_TYPE, string.Empty);

            if (storedType == PRINTER_TYPE_SYSTEM)
            {
                _logger.LogDebug("Using remembered printer: system printer");
                return await _systemPrinter.PrintAsync(receiptText);
            }

            if (storedType == PRINTER_TYPE_BLUETOOTH)
            {
                var btAddress = _preferences.Get(PREF_KEY_BT_ADDRESS, string.Empty);
                var btName = _preferences.Get(PREF_KEY_BT_NAME, string.Empty);

                // A bluetooth type with an empty address falls through to the picker instead of
                // printing.
                if (!string.IsNullOrEmpty(btAddress))
                {
                    _logger.LogDebug(
                        "Using remembered Bluetooth printer: {Name} ({Address})",
                        btName, btAddress);

                    var savedDevice = new BluetoothDeviceInfo
                    {
                        Name = btName,
                        Address = btAddress
                    };

                    // The device is rebuilt from the saved name and address alone. Any exception
                    // from the printer reaches the caller and leaves the stored choice in place.
                    await _bluetoothPrinter.PrintToDeviceAsync(receiptText, savedDevice);
                    return true;
                }
            }
        }
        else
        {
            // Forcing selection, so clear all preferences first
            _preferences.Remove(PREF_KEY_PRINTER_TYPE);
            // Because the keys are cleared first, cancelling the picker after a forced selection
            // leaves no printer remembered.
            _preferences.Remove(PREF_KEY_BT_ADDRESS);
            _preferences.Remove(PREF_KEY_BT_NAME);
            _logger.LogDebug("Forced device selection — cleared any stored printer preference");
        }

        // 2. Show device picker and let the user choose
        var pickerResult = await _printerPickerService.PickPrinterAsync();
        if (pickerResult is null)
        {
            _logger.LogInformation("Printer selection cancelled — print aborted");
            return false;
        }

        var selected = pickerResult.SelectedPrinter;

        // 3. Handle the selected printer type
        if (selected.Type == PrinterType.SystemPrinter)
        {
            // Persist the system printer type only when the user opted in
            PersistOrClear(pickerResult.RememberDevice,
                PRINTER_TYPE_SYSTEM,
                null,
                null);

            return await _systemPrinter.PrintAsync(receiptText);
        }

        var device = selected.BluetoothDevice;
        if (device is not null)
        {
            // The choice is saved before printing, so it is kept even if the print then throws.
            PersistOrClear(pickerResult.RememberDevice,
                PRINTER_TYPE_BLUETOOTH,
                device.Address,
                device.Name);

            await _bluetoothPrinter.PrintToDeviceAsync(receiptText, device);
            return true;
        }

        // A non-system choice without a device prints nothing and stores nothing.
        return false;
    }

    /// <summary>
    /// Persists or clears the printer preference depending on whether the user
    /// checked the "Remember this device" box in the printer picker.
    /// </summary>
    private void PersistOrClear(bool remember, string printerType, string? btAddress, string? btName)
    {
        if (remember)
        {
            _preferences.Set(PREF_KEY_PRINTER_TYPE, printerType);
            // Address and name are written only for Bluetooth, so a system choice leaves any
            // earlier Bluetooth keys in place; they are read only when the stored type is
            // bluetooth.
            if (btAddress is not null && btName is not null)
            {
                _preferences.Set(PREF_KEY_BT_ADDRESS, btAddress);
                _preferences.Set(PREF_KEY_BT_NAME, btName);
            }
            _logger.LogInformation("Persisted printer selection: {Type}", printerType);
        }
        else
        {
            // Leaving the box unchecked also forgets any earlier remembered printer.
            _preferences.Remove(PREF_KEY_PRINTER_TYPE);
            _preferences.Remove(PREF_KEY_BT_ADDRESS);
            _preferences.Remove(PREF_KEY_BT_NAME);
            _logger.LogDebug("Printer selection not remembered — cleared preferences");
        }
    }
}
