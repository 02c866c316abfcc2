using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DranoRen.Configuration;
using DranoRen.Messages;
using DranoRen.Pages;
using DranoRen.Services;
using DranoRen.Services.Navigation;

namespace DranoRen.ViewModels;

/// <summary>
/// Home screen: offers the jobs the stored configuration and the server's permissions allow.
/// </summary>
public partial class MainPageViewModel : ViewModelBase,
    IRecipient<AuthenticationConfigurationChangedMessage>,
    IRecipient<ServerProvidedConfigurationChangedMessage>
{
    private readonly AppConfiguration _appConfiguration;
    private readonly INavigationService _navigationService;

    public MaintenanceOverlayViewModel MaintenanceOverlay { get; }

    [ObservableProperty]
    private bool _isConfigured;

    /// <summary>
    /// The hint waits for the stored configuration to be loaded, so it does not flash up on a
    /// configured device while the app starts.
    /// </summary>
    [ObservableProperty]
    private bool _showConfigurationHint;

    [ObservableProperty]
    private bool _isDeviceBlocked;

    [ObservableProperty]
    private bool _canUseCardJobs;

    [ObservableProperty]
    private bool _canPay;

    public MainPageViewModel(AppConfiguration appConfiguration, INavigationService navigationService,
        MaintenanceOverlayViewModel maintenanceOverlay)
    {
        _appConfiguration = appConfiguration;
        _navigationService = navigationService;
        MaintenanceOverlay = maintenanceOverlay;

        // Registered for the page's whole life: the configuration changes while other pages are
        // on top of the home screen, and it must be current when the merchant comes back.
        WeakReferenceMessenger.Default.Register<AuthenticationConfigurationChangedMessage>(this);
        WeakReferenceMessenger.Default.Register<ServerProvidedConfigurationChangedMessage>(this);

        UpdateState();
    }

    public void Receive(AuthenticationConfigurationChangedMessage message)
    {
        MainThreadInvoker.BeginInvoke(UpdateState);
    }

    public void Receive(ServerProvidedConfigurationChangedMessage message)
    {
        // Permissions arrive with a token, on whatever thread made the request.
        MainThreadInvoker.BeginInvoke(UpdateState);
    }

    public override void OnAppearing()
    {
        MaintenanceOverlay.UpdateVisibility();
    }

    private void UpdateState()
    {
        IsConfigured = _appConfiguration.HasAuthenticationConfiguration;
        ShowConfigurationHint = _appConfiguration.InitialLoadDone && !IsConfigured;
        IsDeviceBlocked = IsConfigured && _appConfiguration.IsDeviceBlocked;
        CanUseCardJobs = IsConfigured && !IsDeviceBlocked;
        CanPay = CanUseCardJobs && _appConfiguration.HasPermission(PermissionConstants.PAYMENT);
    }

    [RelayCommand]
    private Task OpenPaymentAsync() => _navigationService.GoToAsync(nameof(PaymentPage));

    [RelayCommand]
    private Task OpenChargeAsync() => _navigationService.GoToAsync(nameof(ChargePage));

    [RelayCommand]
    private Task OpenCardInfoAsync() => _navigationService.GoToAsync(nameof(CardInfoPage));

    [RelayCommand]
    private Task OpenReceiptsAsync() => _navigationService.GoToAsync(nameof(ReceiptsPage));

    [RelayCommand]
    private Task OpenConfigurationAsync() => _navigationService.GoToAsync(nameof(ConfigurationPage));
}
