/*
 * Resolves the app's services and view models from the dependency container in the constructor,
 * keeps them in fields, and drives them through the MAUI lifecycle. CreateWindow builds the shell
 * and, when IsMidariaBuild is set and the theme has a splash image, shows a splash page first and
 * swaps the shell in after a delay. OnStart loads configuration, refreshes the theme and connects
 * the card reader. OnSleep and OnResume pause and resume the update services, and disconnect and
 * reconnect the reader. The lifecycle methods read the fields with null-forgiving operators, so
 * they depend on the constructor having filled them.
 */
using DranoRen.Configuration;
using DranoRen.Converters;
using DranoRen.Pages;
using DranoRen.Services;
using DranoRen.Services.CardReader;
using DranoRen.Services.DialogService;
using DranoRen.ViewModels;

namespace DranoRen;

public partial class App : Application
{
  #region Constants

  /// <summary>
  /// Time the splash page stays visible before TransitionFromSplashAsync replaces it: 1500 ms is
  /// 1.5 seconds.
  /// </summary>
  private const int SPLASH_DURATION_MS = 1500;

  private IDialogService? _dialogService;
  private ConnectivityInfoViewModel? _connectivityViewModel;
  private IDeviceInfoUpdateService? _deviceInfoUpdateService;
  private IDeviceConfigurationService? _deviceConfigurationService;
  private IThemeService? _themeService;
  private ICardReaderService? _cardReaderService;
  private ReceiptOverlayViewModel? _receiptOverlayViewModel;
  private TextPromptDialogViewModel? _textPromptDialogViewModel;
  private IAppCustomizationService? _appCustomizationService;
  private PrinterPickerViewModel? _printerPickerViewModel;

  #endregion

  #region Construction

  /// <summary>
  /// Static so code without injected dependencies can resolve services; it is assigned once in the
  /// constructor, and reads before that return null despite the non-nullable type.
  /// </summary>
  public static IServiceProvider ServiceProvider { get; private set; } = default!;

  public App(IServiceProvider services)
  {
    InitializeComponent();

    ServiceProvider = services;

    // Taken from the container and put in Resources so XAML can refer to this instance by the key
    // "CurrencyConverter".
    Resources["CurrencyConverter"] = services.GetRequiredService<CurrencyConverter>();

    _dialogService = services.GetRequiredService<IDialogService>();
    _connectivityViewModel = services.GetRequiredService<ConnectivityInfoViewModel>();
    _deviceInfoUpdateService = services.GetRequiredService<IDeviceInfoUpdateService>();
    _deviceConfigurationService = services.GetRequiredService<IDeviceConfigurationService>();
    _themeService = services.GetRequiredService<IThemeService>();
    _cardReaderService = services.GetRequiredService<ICardReaderService>();
    _receiptOverlayViewModel = services.GetRequiredService<ReceiptOverlayViewModel>();
    _textPromptDialogViewModel = services.GetRequiredService<TextPromptDialogViewModel>();
    _appCustomizationService = services.GetRequiredService<IAppCustomizationService>();
    _printerPickerViewModel = services.GetRequiredService<PrinterPickerViewModel>();

    _themeService.LoadPersistedTheme();

    // Initialize reader orchestrator
    _ = services.GetRequiredService<ICardReaderOrchestrator>();
  }

  #endregion

  #region Public Methods

  protected override Window CreateWindow(IActivationState? activationState)
  {
    // Built even when the splash is shown, so it is ready to be swapped in after the delay.
    var appShell = new AppShell(
      _connectivityViewModel!,
      _receiptOverlayViewModel!,
      _textPromptDialogViewModel!,
      _printerPickerViewModel!);

    // MIDARIA build: show branded splash briefly, then transition to AppShell
    if (AppConfiguration.IsMidariaBuild && _themeService!.SplashImage != null)
    {
      var splashPage = ServiceProvider.GetRequiredService<BrandedSplashPage>();
      var window = new Window(splashPage);

      // Not awaited, so the splash window is returned at once; exceptions from the transition go
      // unobserved.
      _ = TransitionFromSplashAsync(window, appShell);

      return window;
    }

    return new Window(appShell);
  }

  private static async Task TransitionFromSplashAsync(Window window, AppShell appShell)
  {
    await Task.Delay(SPLASH_DURATION_MS);

    // Sets the page on the UI thread, whichever thread resumes after the delay.
    MainThread.BeginInvokeOnMainThread(() =>
    {
      window.Page = appShell;
    });
  }

  protected override async void OnStart()
  {
    // Never throw from OnStart - it's a void async method, so exceptions would crash the app.
    // All init errors should be handled inside this method, not propagated to MAUI.
    base.OnStart();

    try
    {
      _themeService!.ApplyStatusBarColor();

      // A false result only triggers an error dialog; startup continues and the theme is still
      // updated.
      if (!await ServiceProvider.GetRequiredService<AppConfiguration>().LoadAsync())
      {
        await _dialogService!.ShowErrorAsync("Fehler", "Fehler beim Laden der Konfiguration.", "OK");
      }

      _themeService!.UpdateTheme();

      // A failed reader connection is ignored, so the app starts without a reader; OnResume tries
      // again.
      try
      {
        await _cardReaderService!.ConnectAsync();
      }
      catch (Exception)
      {
      }
    }
    catch
    {
      // Intentionally swallowed - see comment at method start.
    }
  }

  protected override void OnResume()
  {
    base.OnResume();

    _connectivityViewModel!.ResumeMonitoring();
    _deviceInfoUpdateService!.ResumeUpdates();
    _deviceConfigurationService!.ResumeUpdates();
    _themeService!.UpdateTheme();
    // Connects on the thread pool so OnResume returns without waiting; failures are ignored.
    _ = Task.Run(async () =>
    {
      try
      {
        await _cardReaderService!.ConnectAsync();
      }
      catch (Exception)
      {
      }
    });
  }

  protected override void OnSleep()
  {
    base.OnSleep();

    _connectivityViewModel!.PauseMonitoring();
    _deviceInfoUpdateService!.PauseUpdates();
    _deviceConfigurationService!.PauseUpdates();

    // Counterpart of the reconnect in OnResume.
    _cardReaderService!.Disconnect();

    _appCustomizationService!.ApplyPendingIconSwitch();
  }

  #endregion
}
