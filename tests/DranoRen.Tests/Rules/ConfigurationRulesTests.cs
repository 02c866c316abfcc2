/*
 * Checks the configuration rules against an in-memory secure store. It covers how server-provided
 * permissions are normalized and compared, how both configuration records survive a save and load,
 * how incomplete stored values load, and how AppConfiguration reacts to new credentials and to
 * server updates. xUnit builds a new class instance per test, so each test starts with an empty
 * _storage, and the tests read its Values dictionary directly to see what was written or removed.
 * RunAtOnce makes the work AppConfiguration schedules run inside the scheduling call, so
 * assertions placed right after an update see its result.
 */
using CommunityToolkit.Mvvm.Messaging;
using DranoRen.Common.Authentication;
using DranoRen.Configuration;
using DranoRen.Messages;
using DranoRen.Services;
using DranoRen.Services.PaymentApiConnector.Responses;
using Xunit;

namespace DranoRen.Tests.Rules;

public class ConfigurationRulesTests
{
    /// <summary>
    /// Tests write keys into this store by hand and inspect it afterwards; the code under test
    /// reads and writes the same instance.
    /// </summary>
    readonly MemorySecureStorage _storage = new();

    /// <summary>
    /// Calls the factory at once instead of deferring it. The in-memory storage returns completed
    /// tasks, so the scheduled work has finished when the call returns.
    /// </summary>
    sealed class RunAtOnce : ITaskScheduler
    {
        public Task ScheduleTask(Func<Task> taskFactory) => taskFactory();
    }

    sealed class CountingTokenCache : ITokenCache
    {
        /// <summary>
        /// Lets a test check how many times the token cache was cleared.
        /// </summary>
        public int Cleared;
        public void ClearCache() => Cleared++;
    }

    /// <summary>
    /// Fills every credential field. Only the secret can be varied, so a test can make that one
    /// field blank.
    /// </summary>
    static AuthenticationConfigurationModel Model(string secret = "s3cret") => new()
    {
        ServerAddress = "http://127.0.0.1:5080",
        DeviceName = "Kasse 1",
        MerchantName = "Café",
        ApiKey = "key",
        ApiSecret = secret,
    };

    [Fact]
    public void PermissionsAreNormalizedSoEqualSetsAreEqualConfigs()
    {
        // Mixed casing and a duplicate: the stored list is expected lower-cased, deduplicated and
        // sorted, so ["Sale", "refund", "SALE"] becomes ["refund", "sale"].
        var a = new ServerProvidedConfig { Permissions = ["Sale", "refund", "SALE"], ActivateReference = true, ClientId = "c1" };
        // The same set in another order, built from Default, must come out equal to a.
        var b = ServerProvidedConfig.Default with { Permissions = ["refund", "sale"], ActivateReference = true, ClientId = "c1" };

        Assert.Equal(["refund", "sale"], a.Permissions);
        Assert.Equal(a, b);
        // Equal configs must hash alike, or they could land in different dictionary buckets.
        Assert.Equal(a.GetHashCode(), b.GetHashCode());
        // Permission lookup ignores case.
        Assert.True(a.HasPermission("Refund"));
        // ClientId is compared case-sensitively, so "c1" and "C1" differ.
        Assert.NotEqual(a, b with { ClientId = "C1" });
        Assert.NotEqual(a, b.WithPermissions(["sale"]));
    }

    [Fact]
    public async Task BothConfigsSaveAndLoadBackEqual()
    {
        // IsBlocked is set as well, so the round trip also carries a non-default value for it.
        var server = new ServerProvidedConfig { Permissions = ["Sale", "Refund"], ActivateReference = true, ClientId = "c1", IsBlocked = true };
        var auth = AuthenticationConfig.FromModel(Model());

        await server.SaveAsync(_storage);
        await auth.SaveAsync(_storage);

        // Comparison is by value equality, so a field lost or altered in storage fails here.
        Assert.Equal(server, await ServerProvidedConfig.LoadAsync(_storage));
        Assert.Equal(auth, await AuthenticationConfig.LoadAsync(_storage));
    }

    [Fact]
    public async Task PartialStoredSetsLoadAsDefaultsOrNothing()
    {
        // With nothing stored, loading gives Default rather than null.
        Assert.Equal(ServerProvidedConfig.Default, await ServerProvidedConfig.LoadAsync(_storage));

        // The empty entry between the commas is expected to be dropped and the rest normalized to
        // ["refund", "sale"].
        _storage.Values["Permissions"] = "Sale,,refund";
        // An unparseable boolean leaves ActivateReference at its default; the expected value below
        // differs from Default only in its permissions.
        _storage.Values["ActivateReference"] = "ja";
        var server = await ServerProvidedConfig.LoadAsync(_storage);
        Assert.Equal(ServerProvidedConfig.Default.WithPermissions(["refund", "sale"]), server);

        await AuthenticationConfig.FromModel(Model()).SaveAsync(_storage);
        // One blank required field makes the whole load yield null instead of a partial config.
        _storage.Values["ApiSecret"] = "";
        Assert.Null(await AuthenticationConfig.LoadAsync(_storage));
    }

    [Fact]
    public void FromModelRefusesABlankField()
    {
        // Whitespace counts as blank.
        Assert.Throws<ArgumentException>(() => AuthenticationConfig.FromModel(Model(secret: "  ")));
    }

    [Fact]
    public async Task NewCredentialsClearServerConfigAndTokenOnce()
    {
        // Seeds a stored server config so the test can see that entering credentials wipes it.
        await new ServerProvidedConfig { Permissions = ["sale"], ActivateReference = true, ClientId = "c1" }.SaveAsync(_storage);
        var tokens = new CountingTokenCache();
        var config = new AppConfiguration(_storage, new RunAtOnce(), tokens);
        await config.LoadAsync();

        // The same credentials are applied twice; the second call is expected to change nothing,
        // which is why the count below is 1.
        config.Update(Model());
        config.Update(Model());

        Assert.Equal(ServerProvidedConfig.Default, config.ServerProvided);
        // The seeded keys are removed rather than overwritten with defaults.
        Assert.Empty(_storage.Values);
        Assert.Equal(1, tokens.Cleared);
        // The cast reads ApiKey through the IPaymentApiOptions interface, showing the new
        // credentials are served there.
        Assert.Equal("key", ((DranoRen.Services.PaymentApiConnector.IPaymentApiOptions)config).ApiKey);
    }

    [Fact]
    public async Task ServerUpdatesAnnounceOnlyRealChanges()
    {
        var config = new AppConfiguration(_storage, new RunAtOnce(), new CountingTokenCache());
        var heard = new List<ServerProvidedConfigurationChangedMessage>();
        var listener = new object();
        // Registers on the process-wide default messenger; the finally block unregisters so later
        // tests on the same messenger are unaffected.
        WeakReferenceMessenger.Default.Register<ServerProvidedConfigurationChangedMessage>(listener, (_, m) => heard.Add(m));
        try
        {
            config.UpdatePermissions(["Sale"]);
            // This normalizes to the set already held, so it must announce nothing.
            config.UpdatePermissions(["SALE", "sale"]);
            config.UpdateDeviceConfiguration(new GetDeviceConfigurationResponse { ClientId = "c1", ActivateReference = true });
            // A missing client id keeps the current one, so nothing changed.
            config.UpdateDeviceConfiguration(new GetDeviceConfigurationResponse { ActivateReference = true });
            config.UpdateDeviceConfiguration(new GetDeviceConfigurationResponse { ActivateReference = true, IsBlocked = true });
        }
        finally
        {
            WeakReferenceMessenger.Default.UnregisterAll(listener);
        }

        // Exactly three messages, in this order: the first from UpdatePermissions, then one for
        // the new client id, then one for IsBlocked alone.
        Assert.Collection(heard,
            m => Assert.Equal((true, false, false), (m.PermissionsChanged, m.DeviceConfigurationChanged, m.ClientIdChanged)),
            m => Assert.Equal((false, true, true), (m.PermissionsChanged, m.DeviceConfigurationChanged, m.ClientIdChanged)),
            m => Assert.Equal((false, true, false), (m.PermissionsChanged, m.DeviceConfigurationChanged, m.ClientIdChanged)));
        Assert.True(config.IsDeviceBlocked);
        // Each update is also persisted, so reloading gives back the current state.
        Assert.Equal(config.ServerProvided, await ServerProvidedConfig.LoadAsync(_storage));
    }
}
