using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using DranoRen.Configuration;
using DranoRen.Messages;
using DranoRen.Services;
using DranoRen.Services.PaymentApiConnector;

namespace DranoRen.ViewModels;

/// <summary>
/// Watches network and payment service. Singleton shared by every page's banner, so all banners
/// show the same state and only one check runs at a time.
/// </summary>
public partial class ConnectivityInfoViewModel : ViewModelBase, IRecipient<AuthenticationConfigurationChangedMessage>
{
    private static readonly TimeSpan CHECK_INTERVAL = TimeSpan.FromSeconds(15);

    private readonly IConnectivity _connectivity;
    private readonly IPaymentApiClientFactory _clientFactory;
    private readonly AppConfiguration _appConfiguration;
    private readonly ITimerService _timerService;
    private readonly object _timerLock = new();
    private IDisposable? _timer;
    private int _checkRunning;

    [ObservableProperty]
    private bool _showBanner;

    public ConnectivityInfoViewModel(IConnectivity connectivity, IPaymentApiClientFactory clientFactory,
        AppConfiguration appConfiguration, ITimerService timerService)
    {
        _connectivity = connectivity;
        _clientFactory = clientFactory;
        _appConfiguration = appConfiguration;
        _timerService = timerService;

        // A new server address must be checked at once, not at the next tick, or the banner would
        // keep telling about the old one.
        WeakReferenceMessenger.Default.Register<AuthenticationConfigurationChangedMessage>(this);

        ResumeMonitoring();
    }

    public void Receive(AuthenticationConfigurationChangedMessage message)
    {
        _ = CheckAsync();
    }

    /// <summary>
    /// Stops the checks while the app is in the background.
    /// </summary>
    public void PauseMonitoring()
    {
        lock (_timerLock)
        {
            _timer?.Dispose();
            _timer = null;
        }
    }

    /// <summary>
    /// Starts the checks with one right away; a running timer is kept.
    /// </summary>
    public void ResumeMonitoring()
    {
        lock (_timerLock)
        {
            _timer ??= _timerService.CreateTimer(_ => _ = CheckAsync(), TimeSpan.Zero, CHECK_INTERVAL);
        }
    }

    private async Task CheckAsync()
    {
        // A ping can take as long as the HTTP timeout; ticks arriving meanwhile are skipped.
        if (Interlocked.Exchange(ref _checkRunning, 1) == 1)
        {
            return;
        }

        try
        {
            var reachable = await IsServiceReachableAsync();
            MainThreadInvoker.BeginInvoke(() => ShowBanner = !reachable);
        }
        finally
        {
            Interlocked.Exchange(ref _checkRunning, 0);
        }
    }

    private async Task<bool> IsServiceReachableAsync()
    {
        if (_connectivity.NetworkAccess == NetworkAccess.None)
        {
            return false;
        }

        // Without a configuration there is no server to ask; the home screen asks for the
        // configuration instead.
        if (!_appConfiguration.HasAuthenticationConfiguration)
        {
            return true;
        }

        try
        {
            await _clientFactory.CreatePublicClient().Ping();
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
