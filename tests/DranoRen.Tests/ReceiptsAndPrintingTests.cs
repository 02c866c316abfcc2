using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using DranoRen.Platforms.Android.Services.PrintService;
using DranoRen.Services.PrintService;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Xunit;

namespace DranoRen.Tests;

/// <summary>
/// Receipts and printing, on the device stand-in against the server stand-in's seed:
/// the tenant of "kasse-voll" has 29 transactions in the last day (the newest 6,40 €, one failed
/// payment of 80,00 €), the terminal's tenant two (7,50 € and 12,00 €).
/// </summary>
public class ReceiptsAndPrintingTests
{
    static readonly TimeSpan Patience = TimeSpan.FromSeconds(15);
    const string PrintButton = "🖨\uFE0F";

    static async Task<DeviceSession> StartOnReceiptsAsync(string key, string secret, string profile = "phone")
    {
        var session = await DeviceSession.StartAsync(profile);
        session.Configure(key, secret);
        var device = session.Device;
        device.WaitFor("[Belege]", Patience);
        device.Tap("Belege");
        device.WaitFor("Zahlung", Patience);
        return session;
    }

    static string[] Receipts(string screen) => screen.Split('\n').Where(l => l.StartsWith("• ") || l.StartsWith("» ")).ToArray();

    /// <summary>The list line of an amount (6,40 € or €6.40 alike), to be touched by its unique date and time.</summary>
    static string Line(string screen, string amount, string type) =>
        Regex.Match(Receipts(screen).Single(l => Regex.IsMatch(l, amount.Replace(",", "[.,]")) && l.Contains(type)), @"\d\d\.\d\d\.\d{4} \d\d:\d\d").Value;

    /// <summary>Where the device says the printout landed.</summary>
    static string Printout(string screen) => Regex.Matches(screen, @"Gedruckt: (\S+)").Last().Groups[1].Value;

    /// <summary>The PDF that a print started on the main thread, outside a device command, writes.</summary>
    static async Task<string> PrintedPdfAsync(DeviceSession session, Func<Task> print)
    {
        var before = Directory.GetFiles(session.DataDir, "*.pdf");
        await Application.Current!.Dispatcher.DispatchAsync(print);
        for (var until = DateTime.UtcNow + Patience; DateTime.UtcNow < until; session.Device.Wait(0.1))
            if (Directory.GetFiles(session.DataDir, "*.pdf").Except(before).FirstOrDefault() is { } file
                && File.ReadAllText(file, Encoding.Latin1) is var pdf && pdf.EndsWith("%%EOF\n"))
                return pdf;
        throw new TimeoutException("Nothing was printed.");
    }

    [Fact]
    public async Task TheReceiptsListPagesThroughTheLastDayAndOpensAReceipt()
    {
        await using var session = await StartOnReceiptsAsync("kasse-voll", "geheim-voll");
        var device = session.Device;
        var screen = device.Screen();
        Assert.Equal(25, Receipts(screen).Length);

        // Scrolling down to the list's threshold loads the remaining four.
        await Application.Current!.Dispatcher.DispatchAsync(() =>
            Shell.Current.CurrentPage.GetVisualTreeDescendants().OfType<CollectionView>().First().SendRemainingItemsThresholdReached());
        for (var until = DateTime.UtcNow + Patience; Receipts(screen).Length < 29 && DateTime.UtcNow < until; screen = device.Wait(0.2)) { }
        Assert.Equal(29, Receipts(screen).Length);
        Assert.Matches(@"12[.,]50", Receipts(screen)[^3]);

        screen = device.Tap(Line(screen, "6,40", "Zahlung"));
        screen = device.WaitFor("Betrag: 6,40 EUR", Patience);
        Assert.Contains("Gerät: Kasse 1", screen);
        var number = Regex.Match(screen, @"Beleg-Nr\.: (\d+)").Groups[1].Value;
        screen = device.Tap("OK");
        Assert.DoesNotContain("Beleg-Nr.", screen);

        // Closed before its receipt arrives, the overlay keeps none for the next transaction.
        var overlay = AppShell.ReceiptOverlayViewModel;
        await Application.Current!.Dispatcher.DispatchAsync(() =>
        {
            _ = overlay.ShowReceiptAsync(number, "Beleg", "");
            overlay.CancelCommand.Execute(null);
        });
        for (var until = DateTime.UtcNow + Patience; overlay.IsBusy && DateTime.UtcNow < until; device.Wait(0.1)) { }
        Assert.False(overlay.HasReceiptContent);

        screen = device.Tap(Line(screen, "80,00", "Zahlung"));
        Assert.Contains("Für diese Transaktion ist kein Beleg verfügbar.", screen);
    }

    [Fact]
    public async Task PrintingReachesTheSystemPrinterAndTheBluetoothPrinterWhichIsRememberedUntilALongPress()
    {
        await using var session = await StartOnReceiptsAsync("kasse-voll", "geheim-voll");
        var device = session.Device;
        device.Tap(Line(device.Screen(), "6,40", "Zahlung"));
        device.WaitFor("Betrag: 6,40 EUR", Patience);

        device.Tap(PrintButton);
        var screen = device.Tap("Android Druck");
        var pdf = File.ReadAllText(Printout(screen), Encoding.Latin1);
        Assert.StartsWith("%PDF", pdf);
        Assert.Contains("Betrag: 6,40 EUR", pdf);

        // A text longer than the 550pt page gets a page that holds all its lines.
        var systemPrinter = IPlatformApplication.Current!.Services.GetRequiredService<AndroidSystemPrinter>();
        pdf = await PrintedPdfAsync(session, () => systemPrinter.PrintAsync(string.Join("\n", Enumerable.Range(1, 40).Select(i => $"Zeile {i}"))));
        Assert.Contains("(Zeile 40)", pdf);
        Assert.DoesNotMatch(@" -[\d.]+ Td", pdf);

        // Not remembered, so the next print asks again.
        device.WaitFor($"[{PrintButton}]", Patience);
        device.Tap(PrintButton);
        device.Tap("Bluetooth");
        device.WaitFor("Bondrucker", Patience);
        device.Tap("Bondrucker");
        device.Tap("Auswahl merken");
        screen = device.Tap("Auswählen");
        var bytes = File.ReadAllBytes(Printout(screen));
        Assert.Equal(new byte[] { 0x1B, 0x40 }, bytes[..2]);
        Assert.Equal(new byte[] { 0x1D, 0x56, 0x01 }, bytes[^3..]);
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        Assert.Contains("Gerät: Kasse 1", Encoding.GetEncoding(858).GetString(bytes));

        // Remembered: printing goes straight to the printer.
        device.WaitFor($"[{PrintButton}]", Patience);
        screen = device.Tap(PrintButton);
        Assert.DoesNotContain("Drucker auswählen", screen);
        Assert.EndsWith("-2.bin", Printout(screen));

        // A long press forgets the choice and asks again.
        device.WaitFor($"[{PrintButton}]", Patience);
        Assert.Contains("Drucker auswählen", device.LongPress(PrintButton));
        device.Tap("Abbrechen");
        device.WaitFor($"[{PrintButton}]", Patience);
        Assert.Contains("Drucker auswählen", device.Tap(PrintButton));
    }

    [Fact]
    public async Task OnTheTerminalAReceiptPrintsOnItsPrinter()
    {
        await using var session = await StartOnReceiptsAsync("midaria-terminal", "geheim-midaria", "midaria");
        var device = session.Device;
        device.Tap(Line(device.Screen(), "7,50", "Zahlung"));
        device.WaitFor("Betrag: 7,50 EUR", Patience);

        var screen = device.Tap(PrintButton);
        Assert.DoesNotContain("Drucker auswählen", screen);
        Assert.Contains("Betrag: 7,50 EUR", File.ReadAllText(Printout(screen), Encoding.Latin1));

        // The 256px paper line is scaled onto the page, so a 50-character line (Courier: 0.6 of
        // the text size a character) fits the page's width.
        var printService = IPlatformApplication.Current!.Services.GetRequiredService<IPrintService>();
        var pdf = await PrintedPdfAsync(session, () => printService.PrintAsync(new string('-', 50)));
        var width = double.Parse(Regex.Match(pdf, @"MediaBox \[0 0 (\d+)").Groups[1].Value, CultureInfo.InvariantCulture);
        var line = Regex.Match(pdf, @"/F1 ([\d.]+) Tf ([\d.]+) [\d.]+ Td \(-{50}\)");
        Assert.InRange(double.Parse(line.Groups[2].Value, CultureInfo.InvariantCulture)
            + 50 * 0.6 * double.Parse(line.Groups[1].Value, CultureInfo.InvariantCulture), 0, width);
    }
}
