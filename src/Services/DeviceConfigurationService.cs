using CommunityToolkit.Mvvm.Messaging;
using DranoRen.Configuration;
using DranoRen.Messages;
using DranoRen.Services.PaymentApiConnector;

namespace DranoRen.Services;

/// <summary>
/// Fetches what the server decides for this device (blocked, references required, client id):
/// once configured, when the configuration changes and then periodically while the app is in the
/// foreground. AppConfiguration announces what changed.
/// </summary>
public class DeviceConfigurationService : IDeviceConfigurationService, IRecipient<AuthenticationConfigurationChangedMessage>
{
    private static readonly TimeSpan UPDATE_INTERVAL = TimeSpan.FromMinutes(5);

    private readonly IPaymentApiClientFactory _clientFactory;
    private readonly AppConfiguration _appConfiguration;
    private readonly ITimerService _timerService;
    private readonly object _timerLock = new();
    private IDisposable? _timer;

    public DeviceConfigurationService(IPaymentApiClientFactory clientFactory, AppConfiguration appConfiguration,
        ITimerService timerService)
    {
        _clientFactory = clientFactory;
        _appConfiguration = appConfiguration;
        _timerService = timerService;

        // The configuration loaded at start and every new one arrive as this message, so the
        // fetch at start needs no call of its own.
        WeakReferenceMessenger.Default.Register<AuthenticationConfigurationChangedMessage>(this);

        // Android sends no resume at the first start, so the periodic fetches start here.
        ResumeUpdates();
    }

    public void Receive(AuthenticationConfigurationChangedMessage message)
    {
        _ = TryFetchAsync();
    }

    public async Task FetchDeviceConfigurationAsync(CancellationToken ct = default)
    {
        if (!_appConfiguration.HasAuthenticationConfiguration)
        {
            return;
        }

        var deviceConfiguration = await _clientFactory.CreateClient().GetDeviceConfigurationAsync(ct);

        // The change messages reach view models, so they are sent from the main thread.
        await MainThreadInvoker.InvokeAsync(() =>
        {
            _appConfiguration.UpdateDeviceConfiguration(deviceConfiguration);
            return Task.CompletedTask;
        });
    }

    public void ResumeUpdates()
    {
        lock (_timerLock)
        {
            _timer ??= _timerService.CreateTimer(_ => _ = TryFetchAsync(), UPDATE_INTERVAL, UPDATE_INTERVAL);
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

    private async Task TryFetchAsync()
    {
        try
        {
            await FetchDeviceConfigurationAsync();
        }
        catch (Exception)
        {
            // The stored configuration stays in force until the server can be asked again.
        }
    }
}
