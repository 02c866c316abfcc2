using Xunit;

namespace DranoRen.Tests;

/// <summary>
/// The home screen offers what the stored configuration and the server's
/// permissions allow; the device is configured by typing or by scanning a QR code.
/// </summary>
public class HomeAndConfigurationTests
{
    [Fact]
    public async Task HomeOffersOnlyConfigurationUntilConfiguredThenTheJobsTheStoredConfigurationAllows()
    {
        await using var session = await DeviceSession.StartAsync();
        var home = session.Device.Screen();
        Assert.Contains("nicht konfiguriert", home);
        Assert.Contains("[Konfiguration]", home);
        Assert.DoesNotContain("[Aufladen]", home);
        Assert.DoesNotContain("[Belege]", home);

        // This device may top up but not take payments.
        session.Device.Tap("Konfiguration");
        session.Device.Tap("https://");
        session.Device.Type(session.ServerUrl);
        session.Device.Tap("Gerätename");
        session.Device.Type("Ladestation");
        session.Device.Tap("Händlername");
        session.Device.Type("Stadtmarketing");
        session.Device.Tap("API-Key");
        session.Device.Type("kasse-aufladung");
        session.Device.Tap("API-Secret");
        session.Device.Type("geheim-aufladung");
        session.Device.Tap("Speichern");
        session.Device.WaitFor("[Belege]");

        home = session.Restart().WaitFor("[Aufladen]");
        Assert.Contains("[Karteninfo]", home);
        Assert.Contains("[Belege]", home);
        Assert.Contains("[Konfiguration]", home);
        Assert.DoesNotContain("[Bezahlen]", home);
        Assert.DoesNotContain("nicht konfiguriert", home);
    }

    [Fact]
    public async Task ScanningAConfigurationCodeSignsInAndTheTokensPermissionsSurviveARestart()
    {
        await using var session = await DeviceSession.StartAsync();
        var code = Path.Combine(session.DataDir, "konfiguration.pgm");
        WriteQrCode(code, $$"""
            {"serverUri":"{{session.ServerUrl}}","deviceName":"Kasse 2","companyName":"Stadtmarketing","apiKey":"kasse-zahlung","apiSecret":"geheim-zahlung"}
            """);

        session.Device.Tap("Konfiguration");
        session.Device.Tap("QR-Code scannen");
        var form = session.Device.Scan(code);
        Assert.Contains("Kasse 2", form);
        Assert.Contains("kasse-zahlung", form);

        // Bezahlen appears only once the token has brought the payment permission.
        session.Device.Tap("Speichern");
        var home = session.Device.WaitFor("[Bezahlen]");
        Assert.Contains("[Aufladen]", home);

        home = session.Restart().WaitFor("[Bezahlen]");
        Assert.Contains("[Belege]", home);

        // The stored secrets are shown masked only.
        var stored = session.Device.Tap("Konfiguration");
        Assert.Contains(session.ServerUrl, stored);
        Assert.DoesNotContain("kasse-zahlung", stored);
        Assert.Contains("lung", stored);
    }

    /// <summary>Sign-in follows the address configured at that moment.</summary>
    [Fact]
    public async Task CorrectingTheServerAddressSignsInAtTheNewAddressWithoutARestart()
    {
        await using var session = await DeviceSession.StartAsync();
        session.Configure("kasse-zahlung", "geheim-zahlung", "http://127.0.0.1:1");
        session.Device.WaitFor("Dienst nicht erreichbar");

        session.Device.Tap("Konfiguration");
        session.Device.Tap("https://");
        session.Device.Type(session.ServerUrl);
        session.Device.Tap("Speichern");
        session.Device.WaitFor("[Bezahlen]");
    }

    /// <summary>
    /// The camera's picture of the code: an 8-bit grey PGM, as the device stand-in reads it.
    /// </summary>
    static void WriteQrCode(string path, string text)
    {
        var matrix = new ZXing.QrCode.QRCodeWriter().encode(text.Trim(), ZXing.BarcodeFormat.QR_CODE, 300, 300);
        using var file = File.Create(path);
        file.Write(System.Text.Encoding.ASCII.GetBytes($"P5\n{matrix.Width} {matrix.Height}\n255\n"));
        for (var y = 0; y < matrix.Height; y++)
            for (var x = 0; x < matrix.Width; x++)
                file.WriteByte(matrix[x, y] ? (byte)0 : (byte)255);
    }
}
