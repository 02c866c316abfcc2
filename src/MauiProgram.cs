/*
 * Configures and builds the MAUI application. It sets the German UI culture and registers the app
 * root, the community toolkit, the barcode reader and the fonts. It then fills the
 * dependency-injection container with platform storage, HTTP clients, configuration, pages, view
 * models, services and views, and finally builds the app. Singletons give one shared instance for
 * the app's lifetime, while transients are created anew on every resolution. Every registration
 * has to happen before the final Build call.
 */
using CommunityToolkit.Maui;
using Microsoft.Extensions.DependencyInjection;
using ZXing.Net.Maui.Controls;
using DranoRen.Configuration;
using DranoRen.Converters;
using DranoRen.Pages;
using DranoRen.Services.PaymentApiConnector;
using DranoRen.Services;
using DranoRen.Services.Navigation;
using DranoRen.Services.DialogService;
namespace DranoRen;

public static class MauiProgram
{
    /// <summary>
    /// The culture is assigned first, so UI-culture-dependent lookups made while building and
    /// running the app use de-DE.
    /// </summary>
    public static MauiApp CreateMauiApp()
    {
        // Setzt die UI-Kultur auf Deutsch
        System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("de-DE");
        var builder = MauiApp.CreateBuilder();
        // Registers App as the root application type and hooks in the toolkit and barcode-reader
        // handlers before any services are added.
        builder
            .UseMauiApp<App>()
            .UseMauiCommunityToolkit()
            .UseBarcodeReader()
            .ConfigureFonts(fonts =>
            {
                // The second argument is the alias that XAML refers to as FontFamily, and the
                // first must match a bundled font asset file name.
                fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular");
                fonts.AddFont("OpenSans-Semibold.ttf", "OpenSansSemibold");
                fonts.AddFont("Font Awesome 5 Free-Solid-900.otf", "FontAwesomeSolid");
            });

        // Register platform storage and file system services
        builder.Services.AddSingleton<Microsoft.Maui.Storage.ISecureStorage>(Microsoft.Maui.Storage.SecureStorage.Default);
        // Registering the platform defaults under their interfaces lets constructor injection
        // resolve these shared instances.
        builder.Services.AddSingleton<Microsoft.Maui.Storage.IPreferences>(Microsoft.Maui.Storage.Preferences.Default);
        builder.Services.AddSingleton<Microsoft.Maui.Storage.IFileSystem>(Microsoft.Maui.Storage.FileSystem.Current);

        // Register the HttpClient factory for application-wide use
        builder.Services.AddHttpClient();

        // Register HttpClient for Azure Blob Storage access
        builder.Services.AddHttpClient(HttpClientConstants.AzureBlob, client =>
        {
            // The named client's base address comes from the DRANOREN_BLOB_URL environment
            // variable, with the literal URL as the fallback when it is unset. Relative request
            // URIs on this client resolve against it. This lambda runs when the factory creates
            // the named client, so a malformed value throws there and not at startup.
            client.BaseAddress = new Uri(Environment.GetEnvironmentVariable("DRANOREN_BLOB_URL") ?? "https://blobstore.example/");
            // Requests on this client that run longer than 30 seconds are cancelled with a
            // TaskCanceledException.
            client.Timeout = TimeSpan.FromSeconds(30);
        });

        // Register services and config as singleton for application-wide use
        builder.Services.AddSingleton<AppConfiguration>();

        // Register converters as singletons
        builder.Services.AddSingleton<CurrencyConverter>();

        // Register pages as transient
        builder.Services.AddTransient<MainPage>();
        // Transient pages mean each resolution, for example on navigation, yields a fresh page
        // with no state carried over.
        builder.Services.AddTransient<ConfigurationPage>();
        builder.Services.AddTransient<BarcodeScannerPage>();
        builder.Services.AddTransient<ChargePage>();
        builder.Services.AddTransient<PaymentPage>();
        builder.Services.AddTransient<ReceiptsPage>();
        builder.Services.AddTransient<CardInfoPage>();
        builder.Services.AddTransient<BrandedSplashPage>();

        // Register PaymentApiClient via extension method
        builder.Services.AddPaymentApiClient();

        // Register services as singleton
        builder.Services.AddSingleton(Microsoft.Maui.Networking.Connectivity.Current);
        // As singletons, these services share one instance across all consumers, so any state they
        // keep persists for the whole app session.
        builder.Services.AddSingleton<IDialogService, DialogService>();
        builder.Services.AddSingleton<ICardService, CardService>();
        builder.Services.AddSingleton<INavigationService, NavigationService>();

        // Register BarcodeScanResultService as a singleton
        builder.Services.AddSingleton<DranoRen.Services.BarcodeScanner.IBarcodeScanResultService, DranoRen.Services.BarcodeScanner.BarcodeScanResultService>();

        // Register other services
        builder.Services.AddSingleton<ITaskScheduler, DranoRen.Services.TaskScheduler>();
        builder.Services.AddSingleton<IDeviceInfoService, DeviceInfoService>();
        builder.Services.AddSingleton<ITimerService, TimerService>();
        builder.Services.AddSingleton<IDeviceInfoUpdateService, DeviceInfoUpdateService>();
        builder.Services.AddSingleton<IJwtParsingService, JwtParsingService>();
        builder.Services.AddSingleton<IDeviceConfigurationService, DeviceConfigurationService>();
        builder.Services.AddSingleton<IImageCacheService, ImageCacheService>();
        builder.Services.AddSingleton<IThemeService, ThemeService>();

        // Register CardReader services
        builder.Services.AddCardReaderServices();

        // Register app customization services
        builder.Services.AddAppCustomizationService();

        // Register print services
        builder.Services.AddPrintServices();

        // Register ViewModels
        builder.Services.AddTransient<ViewModels.MainPageViewModel>();
        builder.Services.AddTransient<ViewModels.ConfigurationPageViewModel>();
        builder.Services.AddTransient<ViewModels.BarcodeScannerPageViewModel>();
        // Unlike the transient page view models, this one is a singleton, so every view resolving
        // it shares the same instance and its state.
        builder.Services.AddSingleton<ViewModels.ConnectivityInfoViewModel>();
        builder.Services.AddTransient<ViewModels.ReadCardOverlayViewModel>();
        // Also a singleton, shared by every view that resolves it, unlike the transient overlay
        // view model registered just above it.
        builder.Services.AddSingleton<ViewModels.MaintenanceOverlayViewModel>();
        builder.Services.AddTransient<ViewModels.ChargePageViewModel>();
        builder.Services.AddTransient<ViewModels.PaymentPageViewModel>();
        builder.Services.AddTransient<ViewModels.CardInfoPageViewModel>();
        builder.Services.AddTransient<ViewModels.ReceiptsPageViewModel>();
        builder.Services.AddTransient<ViewModels.BrandedSplashPageViewModel>();
        builder.Services.AddSingleton<ViewModels.ReceiptOverlayViewModel>();
        builder.Services.AddSingleton<ViewModels.TextPromptDialogViewModel>();
        builder.Services.AddSingleton<ViewModels.PrinterPickerViewModel>();

        // Register Views (Controls) as transient
        builder.Services.AddTransient<DranoRen.Controls.ReceiptOverlayView>();
        // These control views are transient, while their view models above are singletons, so each
        // new view instance can bind to the same shared view model.
        builder.Services.AddTransient<DranoRen.Controls.TextPromptDialogView>();

        // Build finalizes the service container, so any registration must be added above this
        // call.
        return builder.Build();
    }
}
