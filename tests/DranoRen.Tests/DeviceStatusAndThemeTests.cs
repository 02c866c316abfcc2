using System.Text.Json.Nodes;
using DranoRen.Common;
using DranoRen.Configuration;
using DranoRen.Pages;
using DranoRen.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using Xunit;

namespace DranoRen.Tests;

/// <summary>
/// Device status, theme and branding, used on the device stand-in as a merchant would.
/// </summary>
public class DeviceStatusAndThemeTests
{
    // The plain build has its client id built in; the MIDARIA build gets it from the server.
    static readonly string ClientId = AppConfiguration.IsMidariaBuild ? "app.citycard-valrorel.de" : "app.merchant-client.example";
    static readonly (string Key, string Secret) Credentials = AppConfiguration.IsMidariaBuild
        ? ("midaria-terminal", "geheim-midaria")
        : ("kasse-voll", "geheim-voll");

    [Fact]
    public async Task ThemeColoursAndMaintenanceNoticeReachTheAppAndStayAfterRestart()
    {
        // The client's blobs, with a maintenance window around now so that the notice shows.
        var blob = Directory.CreateTempSubdirectory("dranoren-blob-").FullName;
        var clientDir = Directory.CreateDirectory(Path.Combine(blob, ClientId)).FullName;
        foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "blob", ClientId)))
            File.Copy(file, Path.Combine(clientDir, Path.GetFileName(file)));
        var theme = JsonNode.Parse(File.ReadAllText(Path.Combine(clientDir, "theme.json")))!;
        theme["Maintenance"]!["From"] = DateTime.UtcNow.AddHours(-1);
        theme["Maintenance"]!["To"] = DateTime.UtcNow.AddHours(1);
        File.WriteAllText(Path.Combine(clientDir, "theme.json"), theme.ToJsonString());
        var primary = Color.FromArgb((string)theme["Theme"]!["Colors.xml"]!["Primary"]!);
        var title = (string)theme["Maintenance"]!["Title"]!;

        await using var session = await DeviceSession.StartAsync("phone", "on", "--BlobPath", blob);
        session.Configure(Credentials.Key, Credentials.Secret);
        session.Device.WaitFor(title);
        AssertThemeColours(primary);

        // With the store gone, only the kept theme can show after the restart.
        Directory.Delete(blob, recursive: true);
        session.Restart().WaitFor(title);
        AssertThemeColours(primary);
    }

    [Fact]
    public async Task DeviceBlockedOnTheServerShowsAsBlocked()
    {
        await using var session = await DeviceSession.StartAsync();
        session.Configure("kasse-gesperrt", "geheim-gesperrt");

        var screen = session.Device.WaitFor("Dieses Gerät wurde gesperrt");
        Assert.DoesNotContain("[Bezahlen]", screen);
    }

    [Fact]
    public async Task NewClientIdSwitchesTheLauncherOnSleepAndTheSplashShowsAtTheNextStart()
    {
        if (!AppConfiguration.IsMidariaBuild)
            return;

        await using var session = await DeviceSession.StartAsync("midaria");
        session.Configure(Credentials.Key, Credentials.Secret);
        // The launcher entry changes only once the app is in the background.
        Assert.DoesNotContain("MainActivity_Valrorel", session.Device.Screen());
        Assert.Contains("Launcher: .MainActivity_Valrorel", session.Device.Sleep());

        session.Restart();
        var splash = Assert.IsType<BrandedSplashPage>(Application.Current!.Windows[0].Page);
        var image = Assert.IsType<FileImageSource>(((BrandedSplashPageViewModel)splash.BindingContext).SplashImage);
        Assert.EndsWith("splash.png", image.File);
    }

    static void AssertThemeColours(Color primary)
    {
        var resources = Application.Current!.Resources;
        Assert.Equal(primary.ToArgbHex(), ((Color)resources["Primary"]).ToArgbHex());
        // The theme leaves Surface out, so it is derived from Primary.
        Assert.Equal(ColorUtilities.CreateSurfaceColor(primary).ToArgbHex(), ((Color)resources["Surface"]).ToArgbHex());
    }
}
