using Microsoft.Maui.Storage;
using DranoRen.Models;

namespace DranoRen.Configuration;

/// <summary>
/// Represents the authentication configuration stored in secure storage.
/// Contains server address, device information and merchant credentials.
/// This is a value object that is immutable after construction.
/// </summary>
public record AuthenticationConfig
{
    /// <summary>
    /// These strings are the secure storage keys; renaming one leaves values saved under the old
    /// name unread, so LoadAsync returns null.
    /// </summary>
    private const string SERVER_ADDRESS_KEY = "ServerAddress";
    private const string DEVICE_NAME_KEY = "DeviceName";
    private const string MERCHANT_NAME_KEY = "MerchantName";
    private const string API_KEY_KEY = "ApiKey";
    private const string API_SECRET_KEY = "ApiSecret";

    /// <summary>
    /// Gets the server address for API communication.
    /// Required field that defines the base URL for server requests.
    /// </summary>
    public required string ServerAddress { get; init; }

    /// <summary>
    /// Gets the device name.
    /// Required field that identifies this specific device.
    /// </summary>
    public required string DeviceName { get; init; }

    /// <summary>
    /// Gets the merchant name.
    /// Required field that identifies the merchant using this device.
    /// </summary>
    public required string MerchantName { get; init; }

    /// <summary>
    /// Gets the API key for authentication.
    /// Required field that authenticates the application with the server.
    /// </summary>
    public required string ApiKey { get; init; }

    /// <summary>
    /// Gets the API secret for authentication.
    /// Required field that authenticates the application with the server.
    /// </summary>
    public required string ApiSecret { get; init; }

    /// <summary>
    /// Loads the authentication configuration from secure storage.
    /// Automatically retrieves all configuration values from secure storage.
    /// </summary>
    /// <param name="secureStorage">The secure storage instance to load from.</param>
    /// <returns>Authentication configuration if all required values exist, null otherwise.</returns>
    public static async Task<AuthenticationConfig?> LoadAsync(ISecureStorage secureStorage)
    {
        var serverAddress = await secureStorage.GetAsync(SERVER_ADDRESS_KEY);
        var deviceName = await secureStorage.GetAsync(DEVICE_NAME_KEY);
        var merchantName = await secureStorage.GetAsync(MERCHANT_NAME_KEY);
        var apiKey = await secureStorage.GetAsync(API_KEY_KEY);
        var apiSecret = await secureStorage.GetAsync(API_SECRET_KEY);

        // All five values must be present and non-empty, otherwise the whole config counts as
        // absent and a partial set is never returned. Whitespace-only values pass here, unlike in
        // FromModel.
        if (string.IsNullOrEmpty(serverAddress) ||
            string.IsNullOrEmpty(deviceName) ||
            string.IsNullOrEmpty(merchantName) ||
            string.IsNullOrEmpty(apiKey) ||
            string.IsNullOrEmpty(apiSecret))
        {
            return null;
        }

        return new AuthenticationConfig
        {
            ServerAddress = serverAddress,
            DeviceName = deviceName,
            MerchantName = merchantName,
            ApiKey = apiKey,
            ApiSecret = apiSecret
        };
    }

    /// <summary>
    /// Saves the authentication configuration to secure storage.
    /// </summary>
    /// <param name="secureStorage">The secure storage instance to save to.</param>
    public async Task SaveAsync(ISecureStorage secureStorage)
    {
        // Each key is written separately, so a failure partway leaves the earlier keys holding new
        // values and the later ones holding old values.
        await secureStorage.SetAsync(SERVER_ADDRESS_KEY, ServerAddress);
        await secureStorage.SetAsync(DEVICE_NAME_KEY, DeviceName);
        await secureStorage.SetAsync(MERCHANT_NAME_KEY, MerchantName);
        await secureStorage.SetAsync(API_KEY_KEY, ApiKey);
        await secureStorage.SetAsync(API_SECRET_KEY, ApiSecret);
    }

    /// <summary>
    /// Clears the authentication configuration from secure storage.
    /// Used when authentication fails or user needs to re-enter credentials.
    /// </summary>
    /// <param name="secureStorage">The secure storage instance to clear from.</param>
    public static void Clear(ISecureStorage secureStorage)
    {
        // After this, LoadAsync returns null until all five keys are saved again.
        secureStorage.Remove(SERVER_ADDRESS_KEY);
        secureStorage.Remove(DEVICE_NAME_KEY);
        secureStorage.Remove(MERCHANT_NAME_KEY);
        secureStorage.Remove(API_KEY_KEY);
        secureStorage.Remove(API_SECRET_KEY);
    }

    /// <summary>
    /// Creates an AuthenticationConfig from an AuthenticationConfigurationModel.
    /// </summary>
    /// <param name="model">The authentication configuration model.</param>
    /// <returns>A new AuthenticationConfig instance.</returns>
    /// <exception cref="ArgumentException">Thrown if any required field is null or empty.</exception>
    public static AuthenticationConfig FromModel(AuthenticationConfigurationModel model)
    {
        // Whitespace-only input is rejected as well as null or empty, and nothing is built before
        // the check.
        if (string.IsNullOrWhiteSpace(model.ServerAddress) ||
            string.IsNullOrWhiteSpace(model.DeviceName) ||
            string.IsNullOrWhiteSpace(model.MerchantName) ||
            string.IsNullOrWhiteSpace(model.ApiKey) ||
            string.IsNullOrWhiteSpace(model.ApiSecret))
        {
            throw new ArgumentException("All authentication fields must be filled.");
        }

        return new AuthenticationConfig
        {
            ServerAddress = model.ServerAddress,
            DeviceName = model.DeviceName,
            MerchantName = model.MerchantName,
            ApiKey = model.ApiKey,
            ApiSecret = model.ApiSecret
        };
    }
}
