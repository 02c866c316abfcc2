using System.Text.Json.Serialization;
using DranoRen.Common.Authentication;
using DranoRen.Messages;
using DranoRen.Services;
using DranoRen.Services.PaymentApiConnector.Responses;
using CommunityToolkit.Mvvm.Messaging;
using PaymentApiConnector = DranoRen.Services.PaymentApiConnector;

namespace DranoRen.Configuration;

public class AppConfiguration : PaymentApiConnector.IPaymentApiOptions
{
    private readonly ISecureStorage _secureStorage;
    private readonly ITaskScheduler _taskScheduler;
    private readonly ITokenCache _tokenCache;

    public virtual ServerProvidedConfig ServerProvided { get; private set; } = ServerProvidedConfig.Default;

    public AppConfiguration(ISecureStorage secureStorage, ITaskScheduler taskScheduler, ITokenCache tokenCache)
    {
        _secureStorage = secureStorage;
        _taskScheduler = taskScheduler;
        _tokenCache = tokenCache;
    }

    public virtual AuthenticationConfig? Authentication { get; private set; }

    public bool InitialLoadDone { get; private set; }

    string PaymentApiConnector.IPaymentApiOptions.Uri => Authentication?.ServerAddress ?? string.Empty;
    string PaymentApiConnector.IPaymentApiOptions.ApiKey => Authentication?.ApiKey ?? string.Empty;
    string PaymentApiConnector.IPaymentApiOptions.Secret => Authentication?.ApiSecret ?? string.Empty;

    public bool HasAuthenticationConfiguration => Authentication != null;

    public virtual string ClientId => !IsMidariaBuild ? BuildTimeConstants.ClientId : ServerProvided.ClientId;

    public static bool IsMidariaBuild
    {
        get
        {
#if MIDARIA
            return true;
#else
            return false;
#endif
        }
    }

    public virtual bool IsDeviceBlocked => ServerProvided.IsBlocked;

    public bool HasPermission(string permission) => ServerProvided.HasPermission(permission);

    public async Task<bool> LoadAsync()
    {
        try
        {
            Authentication = await AuthenticationConfig.LoadAsync(_secureStorage);
            ServerProvided = await ServerProvidedConfig.LoadAsync(_secureStorage);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
        finally
        {
            InitialLoadDone = true;
            NotifyAuthenticationChanged();
            NotifyServerProvidedConfigChanged();
        }
    }

    public async Task<bool> SaveAsync()
    {
        try
        {
            // Save authentication config (if present)
            if (Authentication != null)
            {
                await Authentication.SaveAsync(_secureStorage);
            }

            // Save server-provided config
            await ServerProvided.SaveAsync(_secureStorage);

            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public void Update(AuthenticationConfigurationModel model)
    {
        var newConfig = AuthenticationConfig.FromModel(model);
        if (Authentication?.Equals(newConfig) == true)
            return;

        Authentication = newConfig;

        // Clear server config
        ServerProvidedConfig.Clear(_secureStorage);
        ServerProvided = ServerProvidedConfig.Default;

        // Clear tokens
        _tokenCache.ClearCache();

        NotifyAuthenticationChanged();
    }

    public void UpdatePermissions(List<string> permissions)
    {
        var newConfig = ServerProvided.WithPermissions(permissions);
        if (ServerProvided.Equals(newConfig))
            return;

        ServerProvided = newConfig;

        // Store server-provided config
        _taskScheduler.ScheduleTask(async () =>
        {
            try
            {
                await ServerProvided.SaveAsync(_secureStorage);
            }
            catch (Exception) { }
        });

        NotifyServerProvidedConfigChanged(permissionsChanged: true, deviceConfigChanged: false);
    }

    public void UpdateDeviceConfiguration(GetDeviceConfigurationResponse deviceConfiguration)
    {
        var oldClientId = ServerProvided.ClientId;
        var newConfig = ServerProvided.WithDeviceConfiguration(deviceConfiguration);
        if (ServerProvided.Equals(newConfig))
            return;

        var clientIdChanged = newConfig.ClientId != oldClientId;
        ServerProvided = newConfig;

        // Store device configuration
        _taskScheduler.ScheduleTask(async () =>
        {
            try
            {
                await ServerProvided.SaveAsync(_secureStorage);
            }
            catch (Exception) { }
        });

        NotifyServerProvidedConfigChanged(permissionsChanged: false, deviceConfigChanged: true, clientIdChanged);
    }

    private void NotifyAuthenticationChanged()
    {
        WeakReferenceMessenger.Default.Send(new AuthenticationConfigurationChangedMessage(
            Authentication,
            HasAuthenticationConfiguration,
            InitialLoadDone));
    }

    private void NotifyServerProvidedConfigChanged(bool permissionsChanged = true, bool deviceConfigChanged = true, bool clientIdChanged = false)
    {
        WeakReferenceMessenger.Default.Send(new ServerProvidedConfigurationChangedMessage(
            ServerProvided,
            permissionsChanged,
            deviceConfigChanged,
            clientIdChanged));
    }
}

public class AuthenticationConfigurationModel
{
    [JsonPropertyName("serverUri")]
    public string? ServerAddress { get; set; }

    [JsonPropertyName("deviceName")]
    public string? DeviceName { get; set; }

    [JsonPropertyName("companyName")]
    public string? MerchantName { get; set; }

    [JsonPropertyName("apiKey")]
    public string? ApiKey { get; set; }

    [JsonPropertyName("apiSecret")]
    public string? ApiSecret { get; set; }
}
