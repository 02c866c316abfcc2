using System.Collections.Immutable;
using Microsoft.Maui.Storage;
using DranoRen.Services.PaymentApiConnector.Responses;

namespace DranoRen.Configuration;

/// <summary>
/// Represents server-provided configuration data stored in secure storage.
/// Contains permissions, reference activation settings, and device-specific server configuration.
/// This is a value object - instances should be treated as immutable.
/// </summary>
public record ServerProvidedConfig
{
    private const string PERMISSIONS_KEY = "Permissions";
    private const string ACTIVATE_REFERENCE_KEY = "ActivateReference";
    private const string CLIENT_ID_KEY = "ClientId";
    private const string IS_BLOCKED_KEY = "IsBlocked";

    private readonly ImmutableList<string> _permissions = [];

    /// <summary>
    /// Gets the list of permissions granted by the server.
    /// </summary>
    public required ImmutableList<string> Permissions
    {
        get => _permissions;
        // Every instance, including copies made with 'with', holds the normalized list. Equals and
        // GetHashCode rely on it being lowercase, distinct and sorted.
        init => _permissions = NormalizePermissions(value);
    }

    /// <summary>
    /// Gets a value indicating whether the server configuration requires a reference/receipt number.
    /// </summary>
    public required bool ActivateReference { get; init; }

    /// <summary>
    /// Gets the client ID associated with the current authentication.
    /// May be null if not yet determined.
    /// </summary>
    public string? ClientId { get; init; }

    /// <summary>
    /// Gets a value indicating whether the device has been blocked by the server.
    /// </summary>
    public bool IsBlocked { get; init; }

    /// <summary>
    /// Checks if a specific permission is granted.
    /// </summary>
    /// <param name="permission">The permission to check (case-insensitive).</param>
    /// <returns><c>true</c> if the permission is granted; otherwise, <c>false</c>.</returns>
    public bool HasPermission(string permission)
    {
        // The list is already lowercase, so the ignore-case comparison lets callers pass any
        // casing.
        return Permissions.Contains(permission, StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Normalizes the permissions list by converting to lowercase, removing duplicates, and sorting.
    /// </summary>
    /// <param name="permissions">The permissions to normalize.</param>
    /// <returns>Normalized immutable list of permissions.</returns>
    private static ImmutableList<string> NormalizePermissions(IEnumerable<string> permissions)
    {
        // Lowercasing before Distinct makes entries that differ only in case collapse, e.g.
        // ["Sale", "refund", "SALE"] becomes ["refund", "sale"]. A null entry throws.
        return permissions
            .Select(p => p.ToLowerInvariant())
            .Distinct()
            .Order(StringComparer.OrdinalIgnoreCase)
            .ToImmutableList();
    }

    /// <summary>
    /// Loads the server-provided configuration from secure storage.
    /// </summary>
    /// <param name="secureStorage">The secure storage instance to load from.</param>
    /// <returns>Server-provided configuration loaded from storage, or a new instance if no values exist.</returns>
    public static async Task<ServerProvidedConfig> LoadAsync(ISecureStorage secureStorage)
    {
        var permissionsStr = await secureStorage.GetAsync(PERMISSIONS_KEY);
        var activateReferenceStr = await secureStorage.GetAsync(ACTIVATE_REFERENCE_KEY);
        var clientId = await secureStorage.GetAsync(CLIENT_ID_KEY);
        var isBlockedStr = await secureStorage.GetAsync(IS_BLOCKED_KEY);

        var permissions = ImmutableList<string>.Empty;
        if (!string.IsNullOrEmpty(permissionsStr))
        {
            // Entries are split on commas and not trimmed, so " sale" keeps its leading space, and
            // a permission containing a comma comes back as two.
            permissions = NormalizePermissions(permissionsStr.Split(',', StringSplitOptions.RemoveEmptyEntries));
        }

        var activateReference = false;
        // Missing or unreadable text falls back to false. bool.TryParse ignores case, so the
        // "True" or "False" written by SaveAsync reads back.
        if (bool.TryParse(activateReferenceStr, out var activateReferenceValue))
        {
            activateReference = activateReferenceValue;
        }

        var isBlocked = false;
        if (bool.TryParse(isBlockedStr, out var isBlockedValue))
        {
            isBlocked = isBlockedValue;
        }

        // Never null: with nothing stored, the result equals Default.
        return new ServerProvidedConfig
        {
            Permissions = permissions,
            ActivateReference = activateReference,
            ClientId = clientId,
            IsBlocked = isBlocked
        };
    }

    /// <summary>
    /// Saves the server-provided configuration to secure storage.
    /// </summary>
    /// <param name="secureStorage">The secure storage instance to save to.</param>
    public async Task SaveAsync(ISecureStorage secureStorage)
    {
        // An empty list is stored as an empty string, which LoadAsync reads back as an empty list.
        var permissionsStr = string.Join(",", Permissions);
        await secureStorage.SetAsync(PERMISSIONS_KEY, permissionsStr);
        await secureStorage.SetAsync(ACTIVATE_REFERENCE_KEY, ActivateReference.ToString());
        await secureStorage.SetAsync(IS_BLOCKED_KEY, IsBlocked.ToString());

        // A null or empty ClientId is not written, so a value stored earlier stays and the next
        // LoadAsync returns it.
        if (!string.IsNullOrEmpty(ClientId))
        {
            await secureStorage.SetAsync(CLIENT_ID_KEY, ClientId);
        }
    }

    /// <summary>
    /// Clears the server-provided configuration from secure storage.
    /// </summary>
    /// <param name="secureStorage">The secure storage instance to clear from.</param>
    public static void Clear(ISecureStorage secureStorage)
    {
        secureStorage.Remove(PERMISSIONS_KEY);
        secureStorage.Remove(ACTIVATE_REFERENCE_KEY);
        secureStorage.Remove(CLIENT_ID_KEY);
        secureStorage.Remove(IS_BLOCKED_KEY);
    }

    /// <summary>
    /// Gets a default/empty instance with no permissions and default settings.
    /// </summary>
    public static ServerProvidedConfig Default => new()
    {
        Permissions = [],
        ActivateReference = false,
        ClientId = null,
        IsBlocked = false
    };

    /// <summary>
    /// Creates a new instance with the specified permissions.
    /// </summary>
    /// <param name="permissions">The permissions to set.</param>
    /// <returns>A new instance with the updated permissions.</returns>
    public ServerProvidedConfig WithPermissions(IEnumerable<string> permissions)
    {
        return this with { Permissions = NormalizePermissions(permissions) };
    }

    /// <summary>
    /// Creates a new instance with the specified device configuration from the server.
    /// Updates the reference activation, client ID, and blocked status while preserving permissions.
    /// </summary>
    /// <param name="deviceConfiguration">The device configuration from the server.</param>
    /// <returns>A new instance with the updated device configuration.</returns>
    public ServerProvidedConfig WithDeviceConfiguration(GetDeviceConfigurationResponse deviceConfiguration)
    {
        // A null ClientId from the server keeps the current one, and Permissions are carried over
        // unchanged.
        return this with
        {
            ActivateReference = deviceConfiguration.ActivateReference,
            ClientId = deviceConfiguration.ClientId ?? ClientId,
            IsBlocked = deviceConfiguration.IsBlocked
        };
    }

    /// <summary>
    /// Compares two configurations by value, including the contents of the permissions list.
    /// </summary>
    /// <param name="other">The configuration to compare with.</param>
    /// <returns><c>true</c> if both configurations hold the same values; otherwise, <c>false</c>.</returns>
    public virtual bool Equals(ServerProvidedConfig? other)
    {
        // The generated record equality would compare the two ImmutableList instances by
        // reference, so two loads of the same stored values would differ.
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // SequenceEqual is order-sensitive. It matches equal sets only because the lists are kept
        // sorted and distinct. ClientId is compared case-sensitively.
        return ActivateReference == other.ActivateReference &&
               ClientId == other.ClientId &&
               IsBlocked == other.IsBlocked &&
               Permissions.SequenceEqual(other.Permissions);
    }

    /// <summary>
    /// Computes a hash code from all values, including each permission.
    /// </summary>
    /// <returns>The hash code for this configuration.</returns>
    public override int GetHashCode()
    {
        // Must agree with Equals: each permission is added in list order, so equal configs hash
        // alike.
        var hash = new HashCode();
        hash.Add(ActivateReference);
        hash.Add(ClientId);
        hash.Add(IsBlocked);
        foreach (var permission in Permissions)
        {
            hash.Add(permission);
        }

        return hash.ToHashCode();
    }
}
