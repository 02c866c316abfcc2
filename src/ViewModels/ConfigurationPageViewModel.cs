using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DranoRen.Configuration;
using DranoRen.Pages;
using DranoRen.Services.BarcodeScanner;
using DranoRen.Services.DialogService;
using DranoRen.Services.Navigation;

namespace DranoRen.ViewModels;

/// <summary>
/// Edits the authentication configuration, typed in or scanned from a QR code holding its JSON.
/// </summary>
public partial class ConfigurationPageViewModel : ViewModelValidatorBase
{
    private readonly AppConfiguration _appConfiguration;
    private readonly INavigationService _navigationService;
    private readonly IBarcodeScanResultService _scanResultService;
    private readonly IDialogService _dialogService;

    [ObservableProperty]
    private string? _serverAddress;

    [ObservableProperty]
    private string? _deviceName;

    [ObservableProperty]
    private string? _merchantName;

    /// <summary>
    /// Key and secret are typed or scanned anew; left empty, the stored ones stay in force. They
    /// are not prefilled, so the stored ones are only ever shown masked.
    /// </summary>
    [ObservableProperty]
    private string? _apiKey;

    [ObservableProperty]
    private string? _apiSecret;

    public string? StoredApiKey { get; }

    public string? StoredApiSecret { get; }

    public ConfigurationPageViewModel(AppConfiguration appConfiguration, INavigationService navigationService,
        IBarcodeScanResultService scanResultService, IDialogService dialogService)
    {
        _appConfiguration = appConfiguration;
        _navigationService = navigationService;
        _scanResultService = scanResultService;
        _dialogService = dialogService;

        // Filled once per page instance rather than in OnAppearing, which also runs on the way
        // back from the scanner and would overwrite what was scanned or typed.
        var stored = _appConfiguration.Authentication;
        ServerAddress = stored?.ServerAddress;
        DeviceName = stored?.DeviceName;
        MerchantName = stored?.MerchantName;
        StoredApiKey = stored?.ApiKey;
        StoredApiSecret = stored?.ApiSecret;
    }

    public override void OnAppearing()
    {
        // The scanner page hands its result over through the service; it is read once and cleared
        // so it is not applied again on a later appearance.
        var result = _scanResultService.LastResult;
        var barcode = _scanResultService.LastBarcodeValue;
        var errorMessage = _scanResultService.LastErrorMessage;
        _scanResultService.ClearResult();

        if (result == BarcodeScanResult.Success)
        {
            _ = ApplyScannedConfigurationAsync(barcode);
        }
        else if (result == BarcodeScanResult.InvalidBarcode)
        {
            _ = _dialogService.ShowErrorAsync("Fehler", errorMessage ?? "Es wurde kein Barcode erkannt.", "OK");
        }
    }

    private async Task ApplyScannedConfigurationAsync(string? barcode)
    {
        AuthenticationConfigurationModel model;
        try
        {
            model = JsonSerializer.Deserialize<AuthenticationConfigurationModel>(barcode ?? string.Empty)
                ?? throw new JsonException();

            // The same check as on saving, so a code that lacks a field is refused right away.
            AuthenticationConfig.FromModel(model);
        }
        catch (Exception ex) when (ex is JsonException or ArgumentException)
        {
            await _dialogService.ShowErrorAsync("Fehler", "Der QR-Code enthält keine gültige Konfiguration.", "OK");
            return;
        }

        ServerAddress = model.ServerAddress;
        DeviceName = model.DeviceName;
        MerchantName = model.MerchantName;
        ApiKey = model.ApiKey;
        ApiSecret = model.ApiSecret;
    }

    [RelayCommand]
    private Task ScanQrCodeAsync() => _navigationService.GoToAsync(nameof(BarcodeScannerPage));

    [RelayCommand]
    private async Task SaveAsync()
    {
        await IsBusyForAsync(async _ =>
        {
            try
            {
                _appConfiguration.Update(new AuthenticationConfigurationModel
                {
                    ServerAddress = ServerAddress,
                    DeviceName = DeviceName,
                    MerchantName = MerchantName,
                    ApiKey = string.IsNullOrEmpty(ApiKey) ? StoredApiKey : ApiKey,
                    ApiSecret = string.IsNullOrEmpty(ApiSecret) ? StoredApiSecret : ApiSecret
                });
            }
            catch (ArgumentException)
            {
                // AuthenticationConfig.FromModel refuses any empty field.
                await _dialogService.ShowErrorAsync("Fehler", "Bitte füllen Sie alle Felder aus.", "OK");
                return;
            }

            if (!await _appConfiguration.SaveAsync())
            {
                await _dialogService.ShowErrorAsync("Fehler", "Die Konfiguration konnte nicht gespeichert werden.", "OK");
                return;
            }

            // Absolute route, because the page may also have been opened from another page's
            // connectivity banner.
            await _navigationService.GoToAsync($"//{nameof(MainPage)}");
        });
    }
}
