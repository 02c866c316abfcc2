using System.Text.Json;
using CommunityToolkit.Mvvm.Messaging;
using DranoRen.Common;
using DranoRen.Configuration;
using DranoRen.Messages;
using DranoRen.Models;

namespace DranoRen.Services;

/// <summary>
/// The client's theme from the blob store: colours, images and the maintenance notice. The last
/// theme is kept in the preferences and its images in the cache, so the next start shows it before
/// anything is fetched.
/// </summary>
public class ThemeService : IThemeService, IRecipient<ServerProvidedConfigurationChangedMessage>
{
    private const string THEME_KEY = "Theme.Json";
    private const string THEME_CLIENT_ID_KEY = "Theme.ClientId";
    private const string THEME_UPDATED_KEY = "Theme.Updated";

    private const string APP_BAR_IMAGE = "app_bar";
    private const string NFC_CARD_IMAGE = "nfc_card";
    private const string AUTH_CARD_IMAGE = "auth_card";
    private const string SPLASH_IMAGE = "splash";
    private static readonly string[] IMAGES = [APP_BAR_IMAGE, NFC_CARD_IMAGE, AUTH_CARD_IMAGE, SPLASH_IMAGE];

    private static readonly TimeSpan UPDATE_INTERVAL = TimeSpan.FromHours(1);

    private readonly IImageCacheService _imageCacheService;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly AppConfiguration _appConfiguration;
    private readonly IPreferences _preferences;

    // One fetch at a time; a forced update waits for a running one instead of being lost.
    private readonly SemaphoreSlim _updateLock = new(1, 1);

    private ThemeConfigurationRoot? _theme;

    public ThemeService(IImageCacheService imageCacheService, IHttpClientFactory httpClientFactory,
        AppConfiguration appConfiguration, IPreferences preferences)
    {
        _imageCacheService = imageCacheService;
        _httpClientFactory = httpClientFactory;
        _appConfiguration = appConfiguration;
        _preferences = preferences;

        WeakReferenceMessenger.Default.Register<ServerProvidedConfigurationChangedMessage>(this);
    }

    // Null while no image is cached; the callers then fall back to the bundled images.
    public ImageSource AppBarImage => _imageCacheService.GetCachedImage(APP_BAR_IMAGE)!;

    public ImageSource NfcCardImage => _imageCacheService.GetCachedImage(NFC_CARD_IMAGE)!;

    public ImageSource AuthCardImage => _imageCacheService.GetCachedImage(AUTH_CARD_IMAGE)!;

    public ImageSource SplashImage => _imageCacheService.GetCachedImage(SPLASH_IMAGE)!;

    // Null while the theme holds no maintenance window; the overlay then stays hidden.
    public MaintenanceConfiguration MaintenanceConfig => _theme?.Maintenance!;

    public void Receive(ServerProvidedConfigurationChangedMessage message)
    {
        // Another client has another theme, whatever the time of the last fetch.
        if (message.ClientIdChanged)
        {
            ForceUpdateTheme();
        }
    }

    /// <summary>
    /// Runs on the main thread from the App constructor, before any page exists.
    /// </summary>
    public void LoadPersistedTheme()
    {
        var json = _preferences.Get<string?>(THEME_KEY, null);
        if (string.IsNullOrEmpty(json))
        {
            return;
        }

        try
        {
            ApplyTheme(JsonSerializer.Deserialize<ThemeConfigurationRoot>(json));
        }
        catch (JsonException)
        {
            // A stored theme that cannot be read is replaced by the next fetch.
        }
    }

    public void ApplyStatusBarColor()
    {
#if ANDROID
        if (Application.Current?.Resources.TryGetValue("Primary", out var value) == true && value is Color color)
        {
            Platform.CurrentActivity?.Window?.SetStatusBarColor(
                global::Android.Graphics.Color.ParseColor(ColorUtilities.ColorToHex(color)));
        }
#endif
    }

    public void UpdateTheme()
    {
        _ = UpdateThemeAsync(force: false);
    }

    public void ForceUpdateTheme()
    {
        _ = UpdateThemeAsync(force: true);
    }

    private async Task UpdateThemeAsync(bool force)
    {
        await _updateLock.WaitAsync();
        try
        {
            // The MIDARIA build knows its client only once the server has named it.
            var clientId = _appConfiguration.ClientId;
            if (string.IsNullOrEmpty(clientId) || (!force && !IsUpdateDue(clientId)))
            {
                return;
            }

            var client = _httpClientFactory.CreateClient(HttpClientConstants.AzureBlob);
            var json = await client.GetStringAsync($"{clientId}/theme.json");
            var theme = JsonSerializer.Deserialize<ThemeConfigurationRoot>(json);

            foreach (var image in IMAGES)
            {
                try
                {
                    await _imageCacheService.FetchImageAsync(image, $"{clientId}/{image}.png");
                }
                catch (HttpRequestException)
                {
                    // A client without this image keeps the cached or the bundled one.
                }
            }

            _preferences.Set(THEME_KEY, json);
            _preferences.Set(THEME_CLIENT_ID_KEY, clientId);
            _preferences.Set(THEME_UPDATED_KEY, DateTime.UtcNow);

            await MainThreadInvoker.InvokeAsync(() =>
            {
                ApplyTheme(theme);
                ApplyStatusBarColor();
                return Task.CompletedTask;
            });
        }
        catch (Exception)
        {
            // Unreachable store or unreadable theme: the current theme stays until the next try.
        }
        finally
        {
            _updateLock.Release();
        }
    }

    private bool IsUpdateDue(string clientId)
    {
        return _preferences.Get<string?>(THEME_CLIENT_ID_KEY, null) != clientId ||
               DateTime.UtcNow - _preferences.Get(THEME_UPDATED_KEY, DateTime.MinValue) >= UPDATE_INTERVAL;
    }

    /// <summary>
    /// Must run on the main thread: the colours are resources that bound views read.
    /// </summary>
    private void ApplyTheme(ThemeConfigurationRoot? theme)
    {
        _theme = theme;

        var resources = Application.Current?.Resources;
        if (resources != null)
        {
            foreach (var (key, color) in GetColors(theme?.Theme?.Colors))
            {
                resources[key] = color;
            }
        }

        WeakReferenceMessenger.Default.Send(new ThemeImagesUpdatedMessage());
        WeakReferenceMessenger.Default.Send(new MaintenanceNotificationChangedMessage(MaintenanceConfig));
    }

    /// <summary>
    /// The theme's colours under their resource keys; the keys it leaves out that belong to the
    /// primary colour are derived from its Primary, so a theme may give only that one.
    /// </summary>
    private static Dictionary<string, Color> GetColors(Dictionary<string, string>? themeColors)
    {
        var colors = new Dictionary<string, Color>();
        foreach (var (key, value) in themeColors ?? [])
        {
            if (Color.TryParse(value, out var color))
            {
                colors[key] = color;
            }
        }

        if (!colors.TryGetValue("Primary", out var primary))
        {
            return colors;
        }

        var darkVariant = ColorUtilities.CreateDarkVariant(primary);
        var lightVariant = ColorUtilities.CreateLightVariant(primary);
        var (veryDark, veryLight) = ColorUtilities.CreateContrastingColors(primary);
        var surface = ColorUtilities.CreateSurfaceColor(primary);
        var darkModeSurface = ColorUtilities.CreateDarkModeSurfaceColor(primary);

        var derived = new Dictionary<string, Color>
        {
            ["D_Primary"] = primary,
            ["OnPrimary"] = ColorUtilities.GetContrastColor(primary),
            ["D_OnPrimary"] = ColorUtilities.GetContrastColor(primary),
            ["PrimaryVariantDark"] = darkVariant,
            ["D_PrimaryVariantDark"] = darkVariant,
            ["OnPrimaryVariantDark"] = ColorUtilities.GetContrastColor(darkVariant),
            ["D_OnPrimaryVariantDark"] = ColorUtilities.GetContrastColor(darkVariant),
            ["PrimaryVariantLight"] = lightVariant,
            ["OnPrimaryVariantLight"] = ColorUtilities.GetContrastColor(lightVariant),
            // Dark mode swaps the very light and very dark shades, as in Colors.xaml.
            ["PrimaryVeryLight"] = veryLight,
            ["D_PrimaryVeryLight"] = veryDark,
            ["PrimaryVeryDark"] = veryDark,
            ["D_PrimaryVeryDark"] = veryLight,
            ["Surface"] = surface,
            ["D_Surface"] = darkModeSurface,
            ["OnSurface"] = ColorUtilities.GetContrastColor(surface),
            ["D_OnSurface"] = ColorUtilities.GetContrastColor(darkModeSurface)
        };

        foreach (var (key, color) in derived)
        {
            colors.TryAdd(key, color);
        }

        return colors;
    }
}
