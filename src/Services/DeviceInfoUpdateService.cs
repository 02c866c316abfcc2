using CommunityToolkit.Mvvm.Messaging;
using DranoRen.Configuration;
using DranoRen.Messages;
using DranoRen.Services.PaymentApiConnector;
using DranoRen.Services.PaymentApiConnector.Requests;

namespace DranoRen.Services;

/// <summary>
/// Keeps the device's data on the payment service current: once configured, when the
/// configuration changes and then periodically while the app is in the foreground.
/// </summary>
public class DeviceInfoUpdateService : IDeviceInfoUpdateService, IRecipient<AuthenticationConfigurationChangedMessage>
{
    private static readonly TimeSpan UPDATE_INTERVAL = TimeSpan.FromHours(1);

    private readonly IPaymentApiClientFactory _clientFactory;
    private readonly AppConfiguration _appConfiguration;
    private readonly IDeviceInfoService _deviceInfoService;
    private readonly ITimerService _timerService;
    private readonly object _timerLock = new();
    private IDisposable? _timer;

    public DeviceInfoUpdateService(IPaymentApiClientFactory clientFactory, AppConfiguration appConfiguration,
        IDeviceInfoService deviceInfoService, ITimerService timerService)
    {
        _clientFactory = clientFactory;
        _appConfiguration = appConfiguration;
        _deviceInfoService = deviceInfoService;
        _timerService = timerService;

        // The configuration loaded at start and every new one arrive as this message, so the
        // update at start needs no call of its own.
        WeakReferenceMessenger.Default.Register<AuthenticationConfigurationChangedMessage>(this);

        // Android sends no resume at the first start, so the periodic updates start here.
        ResumeUpdates();
    }

    public void Receive(AuthenticationConfigurationChangedMessage message)
    {
        _ = TryUpdateAsync();
    }

    public async Task UpdateDeviceInfoAsync(CancellationToken ct = default)
    {
        // Without a configuration there is no server and no device to report for.
        if (!_appConfiguration.HasAuthenticationConfiguration)
        {
            return;
        }

        await _clientFactory.CreateClient().UpdateDeviceInfoAsync(new UpdateDeviceInfoRequest
        {
            DeviceId = _deviceInfoService.GetPlatformSpecificDeviceId(),
            Manufacturer = _deviceInfoService.Manufacturer,
            SystemVersion = _deviceInfoService.SystemVersion,
            AppVersion = _deviceInfoService.AppVersion
        }, ct);
    }

    public void ResumeUpdates()
    {
        lock (_timerLock)
        {
            _timer ??= _timerService.CreateTimer(_ => _ = TryUpdateAsync(), UPDATE_INTERVAL, UPDATE_INTERVAL);
        }
    }

    public void PauseUpdates()
    {
        lock (_timerLock)
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    private async Task TryUpdateAsync()
    {
        try
        {
            await UpdateDeviceInfoAsync();
        }
        catch (Exception)
        {
            // An unreachable server or refused token only delays the report to the next tick.
        }
    }
}
