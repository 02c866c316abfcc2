using AndroidHost;
using Device = AndroidHost.Device;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

// The device stand-in and the app's statics are process-wide, so job tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DranoRen.Tests;

/// <summary>
/// One job test's world: the payment server stand-in on a free loopback port (blob store included)
/// and the app started on the device stand-in with a fresh data folder.
/// </summary>
public sealed class DeviceSession : IAsyncDisposable
{
    readonly WebApplication _server;
    readonly DeviceOptions _options;

    DeviceSession(WebApplication server, string serverUrl, DeviceOptions options)
    {
        _server = server;
        ServerUrl = serverUrl;
        _options = options;
    }

    /// <summary>The server's address as the Konfiguration page takes it, e.g. http://127.0.0.1:41234.</summary>
    public string ServerUrl { get; }

    public string DataDir => _options.DataDir;

    public Device Device { get; private set; } = null!;

    /// <param name="serverArgs">Further server settings, e.g. "--TokenLifetimeSeconds", "5".</param>
    public static async Task<DeviceSession> StartAsync(string profile = "phone", string nfc = "on", params string[] serverArgs)
    {
        var server = PaymentApi.PaymentServer.Create(new[] { "--urls", "http://127.0.0.1:0" }.Concat(serverArgs).ToArray());
        await server.StartAsync();
        var url = server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First().TrimEnd('/');
        Environment.SetEnvironmentVariable("DRANOREN_BLOB_URL", url + "/blob/");

        var dataDir = Directory.CreateTempSubdirectory("dranoren-test-").FullName;
        var session = new DeviceSession(server, url, new DeviceOptions { Profile = profile, Nfc = nfc, DataDir = dataDir });
        session.Device = Device.Start(session._options);
        return session;
    }

    /// <summary>Fills in the Konfiguration page as a merchant does and saves it, at the session's server unless given another.</summary>
    public void Configure(string key, string secret, string? serverUrl = null)
    {
        Device.Tap("Konfiguration");
        foreach (var (field, text) in new[] { ("https://", serverUrl ?? ServerUrl), ("Gerätename", "Kasse 1"),
                     ("Händlername", "Eiscafé Adria"), ("API-Key", key), ("API-Secret", secret) })
        {
            Device.Tap(field);
            Device.Type(text);
        }
        Device.Tap("Speichern");
    }

    /// <summary>Closes the app and starts it again on the same data, as a merchant restarting it.</summary>
    public Device Restart()
    {
        Device.Quit();
        return Device = Device.Start(_options);
    }

    public async ValueTask DisposeAsync()
    {
        Device.Quit();
        await _server.StopAsync();
        await _server.DisposeAsync();
        Directory.Delete(DataDir, recursive: true);
    }
}
