using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

using DranoRen.Configuration;
using DranoRen.Platforms.Android.Services;
using DranoRen.Platforms.Android.Services.BluetoothService;
using DranoRen.Platforms.Android.Services.PrintService;
using DranoRen.Services.CardReader;
using DranoRen.Services.BluetoothService;
using DranoRen.Services.PrintService;

namespace DranoRen.Services;

/// <summary>
/// Helper class for registering MAUI services with conditional logic
/// </summary>
public static class ServiceRegistrationHelper
{
   private const bool USE_NFC_MOCK = false;
    private const bool USE_MOCK_PRINTERS = false;

   
    /// <summary>
    /// Registers card reader services with automatic hardware detection
    /// </summary>
    public static IServiceCollection AddCardReaderServices(this IServiceCollection services)
    {
        if (USE_NFC_MOCK)
        {
            services.AddSingleton<ICardReaderService, MockCardReaderService>();
            services.AddSingleton<ICardReaderOrchestrator, CardReaderOrchestrator>();
            return services;
        }

        // Register both services
        services.AddSingleton<AndroidNfcCardReaderService>();
        services.AddSingleton<MidariaCardReaderService>();
        
        // Register Android NFC card reader service with automatic hardware detection
        services.AddSingleton<ICardReaderService>(sp =>
        {
            var logger = sp.GetRequiredService<ILoggerFactory>().CreateLogger("CardReaderServiceFactory");
            
            // Try to detect MIDARIA card reader hardware first
            var midariaService = sp.GetRequiredService<MidariaCardReaderService>();
            if (midariaService.IsMidariaServiceAvailable())
            {
                logger.LogInformation("MIDARIA card reader hardware detected - using MIDARIA service");
                return midariaService;
            }
            else
            {
                logger.LogInformation("MIDARIA card reader not detected - using standard NFC");
                return sp.GetRequiredService<AndroidNfcCardReaderService>();
            }
        });
        
        // Register card reader orchestrator for centralized service management
        services.AddSingleton<ICardReaderOrchestrator, CardReaderOrchestrator>();
        return services;


    }
    
    /// <summary>
    /// Registers app customization service based on build configuration
    /// </summary>
    public static IServiceCollection AddAppCustomizationService(this IServiceCollection services)
    {
        #if ANDROID
        // Check if this is a MIDARIA build or Android build
        if (AppConfiguration.IsMidariaBuild)
        {
            services.AddSingleton<IAppCustomizationService, Platforms.Android.Services.AndroidAppCustomizationService>();
        }
        else
        {
            services.AddSingleton<IAppCustomizationService, NoOpAppCustomizationService>();
        }
        #endif

        return services;
    }
    
    /// <summary>
    /// Registers print services for MIDARIA and Bluetooth printing
    /// </summary>
    public static IServiceCollection AddPrintServices(this IServiceCollection services)
    {
        // Register Bluetooth discovery service (platform-specific implementation)
        services.AddSingleton<IBluetoothDiscoveryService, Platforms.Android.Services.BluetoothService.BluetoothDiscoveryService>();
        
        // Register Bluetooth device picker service (platform-specific UI dialog)
        services.AddSingleton<IBluetoothDevicePickerService, BluetoothDevicePickerService>();
        
        // Register printer picker service (platform-specific UI dialog)
        services.AddSingleton<IPrinterPickerService, PrinterPickerService>();
        
        // Register available printers
        services.AddSingleton<MidariaPrintService>();
        services.AddSingleton<BluetoothPrinter>();
        services.AddSingleton<AndroidSystemPrinter>();
        services.AddSingleton<AggregatePrintService>();
        
        // Register print service with automatic MIDARIA hardware detection
        services.AddSingleton<IPrintService>(sp =>
        {
            var logger = sp.GetRequiredService<ILoggerFactory>().CreateLogger("PrintServiceFactory");
            
            // Try to detect MIDARIA print service hardware first
            var midariaPrintService = sp.GetRequiredService<MidariaPrintService>();
            if (midariaPrintService.IsMidariaPrintServiceAvailable())
            {
                logger.LogInformation("MIDARIA print service detected - using MIDARIA printer");
                return midariaPrintService;
            }
            else
            {
                logger.LogInformation("MIDARIA print service not detected - using aggregate printer (Bluetooth + Android system)");
                return sp.GetRequiredService<AggregatePrintService>();
            }
        });
        
        return services;
    }


}
