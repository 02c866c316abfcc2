/*
 * Drives reading cards, card information, charging and paying through the app's screens as a
 * merchant would, against the seeded server that DeviceSession starts. Each test gets a configured
 * session from StartConfiguredAsync, then taps buttons, presents card UIDs over NFC and waits for
 * the text it expects, with Patience as the limit of every wait. DigitsAfter and HasLine read the
 * returned screen text line by line, so the amount checks hold whatever currency format the
 * profile shows. Each session is disposed with await using, which quits the app and stops the
 * server.
 */
using AndroidHost;
using Device = AndroidHost.Device;
using Xunit;

namespace DranoRen.Tests;

/// <summary>
/// Reading cards, card information, charge and payment, driven on the device
/// stand-in against the server stand-in's seed: card 2F74… has 50,00 € of a 150,00 € limit,
/// 141B… 20,00 €, 1189… 140,00 €; 04C0FFEE000001 is an authorization card.
/// </summary>
public class CardJobsTests
{
    static readonly TimeSpan Patience = TimeSpan.FromSeconds(15);

    /// <summary>Starts the app and configures it on its Konfiguration page as a merchant does.</summary>
    static async Task<DeviceSession> StartConfiguredAsync(string key, string secret, string profile = "phone", string nfc = "on")
    {
        var session = await DeviceSession.StartAsync(profile, nfc);
        session.Configure(key, secret);
        // Configure only fills in and saves the form; waiting for the home screen's Karteninfo
        // button means every test starts from the configured home screen.
        session.Device.WaitFor("[Karteninfo]", Patience);
        return session;
    }

    /// <summary>The digits of the line below a field's title, so "75,50 €" and "€75.50" both give "7550".</summary>
    static string DigitsAfter(string screen, string title)
    {
        // Carriage returns are dropped first so that lines compare exactly with the title whatever
        // the line endings.
        var lines = screen.Replace("\r", "").Split('\n');
        // The value is the line right after the one equal to the title; if no line equals it,
        // IndexOf gives -1 and the first line is read instead.
        var value = lines[Array.IndexOf(lines, title) + 1];
        // Keeping only digits turns 50,00 € into 5000, so expected amounts are written in cents.
        return new string(value.Where(char.IsDigit).ToArray());
    }

    /// <summary>
    /// Only whole lines match, so [Bezahlen] does not match [Bezahlen] (inaktiv); that is how an
    /// enabled button is told from a disabled one.
    /// </summary>
    static bool HasLine(string screen, string line) => screen.Replace("\r", "").Split('\n').Contains(line);

    static void Keys(Device device, string amount)
    {
        // Each character is tapped as its own keypad key, so 25,5 taps 2, 5, the comma and 5.
        foreach (var key in amount)
        {
            device.Tap(key.ToString());
        }
    }

    [Theory]
    [InlineData("phone")]
    [InlineData("midaria")]
    public async Task CardInfo_ShowsSeededCard_AndErrorForUnknownCard(string profile)
    {
        await using var session = await StartConfiguredAsync("kasse-voll", "geheim-voll", profile);
        var device = session.Device;

        device.Tap("Karteninfo");
        device.WaitFor("Halten Sie die Karte an das Gerät.", Patience);
        // This card holds 50,00 € on a 150,00 € limit, hence 5000 and 15000 below.
        device.Nfc("2F74547D988847");
        var screen = device.WaitFor("4711000000000001", Patience);
        Assert.Equal("5000", DigitsAfter(screen, "Guthaben"));
        Assert.Equal("15000", DigitsAfter(screen, "Kartenlimit"));
        Assert.Equal("25000", DigitsAfter(screen, "Monatliches Aufladelimit"));
        Assert.Contains("von 01.01.2024 bis 31.12.2099", screen);

        // Reading again with a UID the server does not know must give the error and must no longer
        // show the previous card's number.
        device.Tap("Karte lesen");
        device.Nfc("0BADC0DE");
        screen = device.WaitFor("Karteninformationen konnten nicht geladen werden.", Patience);
        Assert.DoesNotContain("4711000000000001", screen);
    }

    [Theory]
    [InlineData("off", "NFC deaktiviert")]
    [InlineData("none", "NFC nicht unterstützt")]
    public async Task CardInfo_WithoutNfc_ShowsNfcDialog(string nfc, string title)
    {
        // With nfc off or none, the app must show the matching NFC dialog instead of the prompt to
        // hold the card.
        await using var session = await StartConfiguredAsync("kasse-voll", "geheim-voll", nfc: nfc);

        session.Device.Tap("Karteninfo");
        var screen = session.Device.WaitFor(title, Patience);
        Assert.DoesNotContain("Halten Sie die Karte", screen);
    }

    [Theory]
    [InlineData("phone")]
    [InlineData("midaria")]
    public async Task ChargeAndPayment_EndToEnd_ShowNewBalanceAndReceipt(string profile)
    {
        await using var session = await StartConfiguredAsync("kasse-voll", "geheim-voll", profile);
        var device = session.Device;

        device.Tap("Aufladen");
        device.WaitFor("Halten Sie die Karte an das Gerät.", Patience);
        device.Nfc("2F74547D988847");
        device.WaitFor("4711000000000001", Patience);
        // 50,00 € plus 25,50 € gives the 75,50 on the receipt and 7550 as digits.
        Keys(device, "25,5");
        device.Tap("Aufladen");
        device.WaitFor("Aufladung erfolgreich", Patience);
        var screen = device.WaitFor("Beleg-Nr.", Patience);
        Assert.Contains("Saldo nachher: 75,50 EUR", screen);
        Assert.Equal("7550", DigitsAfter(screen, "Guthaben"));
        // OK closes the receipt and Back leaves the charge page, so the next tap finds Bezahlen on
        // the home screen.
        device.Tap("OK");
        device.Back();

        device.Tap("Bezahlen");
        device.Nfc("2F74547D988847");
        device.WaitFor("4711000000000001", Patience);
        // Paying 5 from the new 75,50 € leaves 70,50 €, so the payment must see the balance the
        // charge left.
        Keys(device, "5");
        device.Tap("Bezahlen");
        device.WaitFor("Zahlung erfolgreich", Patience);
        screen = device.WaitFor("Beleg-Nr.", Patience);
        Assert.Contains("Saldo nachher: 70,50 EUR", screen);
        Assert.Equal("7050", DigitsAfter(screen, "Guthaben"));
    }

    [Fact]
    public async Task Banner_ForAmountOverCardLimit_AndForTooLittleBalance()
    {
        await using var session = await StartConfiguredAsync("kasse-voll", "geheim-voll");
        var device = session.Device;

        device.Tap("Aufladen");
        device.Nfc("2F74547D988847");
        device.WaitFor("4711000000000001", Patience);
        // 50,00 € plus 120 would make 170,00 €, above the 150,00 € limit, so the banner shows and
        // the charge button is disabled.
        Keys(device, "120");
        var screen = device.WaitFor("Der Betrag überschreitet das maximale Kartenlimit", Patience);
        Assert.True(HasLine(screen, "[Aufladen] (inaktiv)"));
        device.Back();

        device.Tap("Bezahlen");
        device.Nfc("141B2611256949");
        device.WaitFor("4711000000000003", Patience);
        // This card holds 20,00 €, so paying 60 is refused.
        Keys(device, "60");
        screen = device.WaitFor("Unzureichendes Guthaben.", Patience);
        Assert.True(HasLine(screen, "[Bezahlen] (inaktiv)"));

        // Closing the banner keeps the amount; a smaller amount clears the error.
        device.Tap("✕");
        Assert.DoesNotContain("Unzureichendes Guthaben.", device.Screen());
        // Backspace drops the last digit and leaves 6, which 20,00 € covers, so Bezahlen is
        // enabled again.
        device.Tap("⌫");
        Assert.True(HasLine(device.Screen(), "[Bezahlen]"));
    }

    [Fact]
    public async Task Charge_WithoutDepositRight_NeedsAuthorizationCard()
    {
        await using var session = await StartConfiguredAsync("kasse-zahlung", "geheim-zahlung");
        var device = session.Device;

        device.Tap("Aufladen");
        // This card holds 140,00 €.
        device.Nfc("1189F6E554D546");
        device.WaitFor("4711000000000002", Patience);
        Keys(device, "5");

        // Cancel on the authorization overlay ends the charge.
        device.Tap("Aufladen");
        device.WaitFor("Halten Sie die Autorisierungskarte an das Gerät.", Patience);
        device.Tap("Abbrechen");
        Assert.DoesNotContain("Autorisierungskarte", device.Screen());

        // A card without the right is refused.
        device.Tap("Aufladen");
        device.WaitFor("Halten Sie die Autorisierungskarte an das Gerät.", Patience);
        // A customer card presented as the authorization card is turned down.
        device.Nfc("2F74547D988847");
        device.WaitFor("Autorisierung abgelehnt", Patience);
        device.Tap("OK");

        device.Tap("Aufladen");
        device.WaitFor("Halten Sie die Autorisierungskarte an das Gerät.", Patience);
        // The authorization card lets the 5 € charge through; 140,00 € plus 5,00 € gives 145,00 €,
        // so the cancelled and refused attempts booked nothing.
        device.Nfc("04C0FFEE000001");
        device.WaitFor("Aufladung erfolgreich", Patience);
        Assert.Contains("Saldo nachher: 145,00 EUR", device.WaitFor("Beleg-Nr.", Patience));
    }
}
