/*
 * Exercises printing in three places: AggregatePrintService choosing between a remembered printer
 * and the picker, PrinterPickerViewModel's one-picker-at-a-time flow, and
 * ReceiptOverlayViewModel's print commands and error dialogs. The real BluetoothPrinter and
 * AndroidSystemPrinter are built with LogLines loggers, so which printer was tried shows only in
 * their captured lines. The Picker fake answers from a queue and counts how often it is shown.
 * Preferences, picker, logs and paired devices are fields shared by every service and view model a
 * test builds.
 */
using DranoRen.Models;
using DranoRen.Platforms.Android.Services.PrintService;
using DranoRen.Services.BluetoothService;
using DranoRen.Services.PaymentApiConnector.Responses;
using DranoRen.Services.PrintService;
using DranoRen.ViewModels;
using Microsoft.Maui;
using Xunit;

namespace DranoRen.Tests.Rules;

public class PrintRulesTests
{
    readonly MemoryPreferences _preferences = new();
    readonly Picker _picker = new();
    readonly LogLines<BluetoothPrinter> _bluetooth = new();
    readonly LogLines<AndroidSystemPrinter> _system = new();
    readonly Paired _paired = new();

    public PrintRulesTests()
    {
        // The picker's view model changes its state on the main thread; a fresh loop makes the
        // test independent of any app a test before it ran and closed.
        MainLoop.Start();
    }

    sealed class Picker : IPrinterPickerService
    {
        /// <summary>
        /// Answers are consumed in order, and a null entry means the picker was cancelled. Dequeue
        /// throws on an empty queue, so showing the picker more often than answers were queued
        /// fails the test.
        /// </summary>
        public readonly Queue<PrinterPickerResult?> Answers = new();
        public int Shown;
        public Task<PrinterPickerResult> PickPrinterAsync()
        {
            Shown++;
            return Task.FromResult(Answers.Dequeue()!);
        }
    }

    sealed class Paired : IBluetoothDiscoveryService
    {
        /// <summary>
        /// Replaced per test, so the same view model can be made to see a changed, empty or failing
        /// device list on refresh.
        /// </summary>
        public Func<List<BluetoothDeviceInfo>> Devices = () => [];
        public bool IsBluetoothEnabled() => true;
        public Task<List<BluetoothDeviceInfo>> GetPairedDevicesAsync() => Task.FromResult(Devices());
        public Task<bool> EnsurePermissionsAsync() => Task.FromResult(true);
    }

    sealed class Printer(bool available) : IPrintService
    {
        public Task<bool> IsAvailableAsync() => Task.FromResult(available);
        /// <summary>
        /// Printing always throws, so the view model must catch the exception to report it.
        /// </summary>
        public Task<bool> PrintAsync(string receiptText, bool forceDeviceSelection = false) => throw new IOException("Papier leer");
    }

    /// <summary>
    /// Without a device the choice is the system printer; with one, it is a Bluetooth printer named
    /// and addressed after that device.
    /// </summary>
    static PrinterPickerResult Choice(bool remember, BluetoothDeviceInfo? device = null) => new()
    {
        SelectedPrinter = new PrinterOption
        {
            Name = device?.Name ?? "Systemdrucker",
            Subtitle = device?.Address ?? "",
            Type = device is null ? PrinterType.SystemPrinter : PrinterType.Bluetooth,
            BluetoothDevice = device,
        },
        RememberDevice = remember,
    };

    /// <summary>
    /// Each call builds a new service over the same fields, so a choice remembered in _preferences
    /// is shared by all services of one test.
    /// </summary>
    AggregatePrintService Service() => new(new BluetoothPrinter(_bluetooth), new AndroidSystemPrinter(_system), _picker, _preferences, new LogLines<AggregatePrintService>());

    PrinterPickerViewModel PickerViewModel() => new(_paired, new LogLines<PrinterPickerViewModel>());

    /// <summary>
    /// Pushes an empty action through the main loop; used before checking state the view model sets
    /// there.
    /// </summary>
    static void Settle() => MainLoop.Current!.Invoke(() => { });

    [Fact]
    public async Task ARememberedSystemPrinterIsUsedWithoutAsking()
    {
        // One answer only: a second picker showing would fail on an empty queue.
        _picker.Answers.Enqueue(Choice(remember: true));
        var service = Service();

        // No activity is in the foreground here, so the system printer cannot print; chosen or
        // remembered, that failure is reported.
        Assert.False(await service.PrintAsync("Beleg"));
        // The count after the first print tells apart the lines added by the second.
        var printed = _system.Lines.Count;
        Assert.False(await service.PrintAsync("Beleg"));

        // The second print used the remembered choice without asking.
        Assert.Equal(1, _picker.Shown);
        Assert.True(_system.Lines.Count > printed);
        Assert.Empty(_bluetooth.Lines);
    }

    [Fact]
    public async Task ARememberedBluetoothPrinterIsUsedWithoutAskingEvenAfterAFailure()
    {
        // No such printer is paired, so each print fails; the choice stays remembered.
        _picker.Answers.Enqueue(Choice(remember: true, new BluetoothDeviceInfo { Name = "Bon 58", Address = "0A:0B:0C:0D:0E:0F" }));
        var service = Service();

        // A Bluetooth failure throws instead of returning false, unlike the system printer case
        // above.
        await Assert.ThrowsAsync<InvalidOperationException>(() => service.PrintAsync("Beleg"));
        await Assert.ThrowsAsync<InvalidOperationException>(() => service.PrintAsync("Beleg"));

        Assert.Equal(1, _picker.Shown);
        // Both attempts logged the remembered device by name and address, so the failure did not
        // make the service forget it.
        Assert.Equal(2, _bluetooth.Lines.Count(l => l.Contains("Bon 58 (0A:0B:0C:0D:0E:0F)")));
    }

    [Fact]
    public async Task AForcedChoiceForgetsThePrinterAndACancelledPickerPrintsNothing()
    {
        // Answers in order: a remembered system printer, then two cancelled pickers.
        _picker.Answers.Enqueue(Choice(remember: true));
        _picker.Answers.Enqueue(null);
        _picker.Answers.Enqueue(null);
        var service = Service();
        await service.PrintAsync("Beleg");

        // Forcing selection shows the picker despite the remembered printer; the cancel prints
        // nothing and returns false.
        Assert.False(await service.PrintAsync("Beleg", forceDeviceSelection: true));
        // The picker is shown again, so the forced selection dropped the remembered printer.
        Assert.False(await service.PrintAsync("Beleg"));

        Assert.Equal(3, _picker.Shown);
        // Forgetting removed the stored preference as well.
        Assert.Empty(_preferences.Values);
    }

    [Fact]
    public async Task OnlyOnePickerOpensAndCancelAnswersNull()
    {
        var vm = PickerViewModel();
        var first = vm.ShowPickerAsync();

        // A second request while a picker is open gets null at once and leaves the first pending.
        Assert.Null(await vm.ShowPickerAsync());
        Assert.False(first.IsCompleted);

        vm.CancelCommand.Execute(null);
        Assert.Null(await first);
        Settle();
        Assert.False(vm.IsVisible);
        // After closing, a new request stays pending, so the one-open guard was released.
        Assert.False(vm.ShowPickerAsync().IsCompleted);
    }

    [Fact]
    public async Task TheSystemPrinterIsChosenAtOnce()
    {
        var vm = PickerViewModel();
        var pick = vm.ShowPickerAsync();
        // Toggled before choosing, so the result carries RememberDevice true.
        vm.ToggleRememberChoiceCommand.Execute(null);

        // Choosing the system printer completes the pick without a confirm step.
        await vm.SelectPrintMethodCommand.ExecuteAsync(PrinterType.SystemPrinter);

        var result = await pick;
        Assert.Equal((PrinterType.SystemPrinter, true), (result!.SelectedPrinter.Type, result.RememberDevice));
    }

    [Fact]
    public async Task ConfirmHandsBackTheHighlightedPrinterAndClosesThePicker()
    {
        _paired.Devices = () => [new() { Name = "A", Address = "01" }, new() { Name = "B", Address = "02" }];
        var vm = PickerViewModel();
        var pick = vm.ShowPickerAsync();
        await vm.SelectPrintMethodCommand.ExecuteAsync(PrinterType.Bluetooth);
        // Confirm stays disabled until an option is highlighted.
        Assert.False(vm.ConfirmSelectionCommand.CanExecute(null));

        var second = vm.Options[1];
        vm.SelectOptionCommand.Execute(second);
        vm.ToggleRememberChoiceCommand.Execute(null);
        vm.ConfirmSelectionCommand.Execute(null);

        var result = await pick;
        // The result holds the same option instance that was highlighted.
        Assert.Same(second, result!.SelectedPrinter);
        Assert.True(result.RememberDevice);
        Settle();
        Assert.False(vm.IsVisible);
        // Closing resets the remember flag and the options, so the next show starts clean.
        Assert.False(vm.RememberChoice);
        Assert.Empty(vm.Options);
    }

    [Fact]
    public async Task RefreshKeepsAnUnchangedListAndReportsFailures()
    {
        _paired.Devices = () => [new() { Name = "A", Address = "01" }];
        var vm = PickerViewModel();
        _ = vm.ShowPickerAsync();
        await vm.SelectPrintMethodCommand.ExecuteAsync(PrinterType.Bluetooth);
        var kept = vm.Options[0];

        // A rename at the same address counts as unchanged, so the highlighted item survives.
        _paired.Devices = () => [new() { Name = "A neu", Address = "01" }];
        await vm.RefreshOptionsCommand.ExecuteAsync(null);
        // Single also proves no second entry was added.
        Assert.Same(kept, Assert.Single(vm.Options));

        _paired.Devices = () => throw new InvalidOperationException("Bluetooth aus");
        await vm.RefreshOptionsCommand.ExecuteAsync(null);
        // A failing discovery empties the list and sets an error message instead of throwing.
        Assert.Equal((0, false, "Bluetooth-Drucker konnten nicht geladen werden."), (vm.Options.Count, vm.HasOptions, vm.StatusMessage));

        _paired.Devices = () => [];
        await vm.RefreshOptionsCommand.ExecuteAsync(null);
        Assert.Equal("Keine Bluetooth-Drucker gefunden.", vm.StatusMessage);
    }

    [Theory]
    [InlineData(null)]
    [InlineData("")]
    [InlineData("Beleg 1")]
    public async Task PrintingNeedsALoadedReceipt(string? receipt)
    {
        var api = new FakeApi();
        if (receipt is not null)
            api.Receipt = _ => new GetReceiptsResponse { Receipt = receipt };
        var vm = new ReceiptOverlayViewModel(api, new LogLines<ReceiptOverlayViewModel>(), new Printer(true), new FakeDialogs());

        // Not awaited: the overlay stays open until cancelled.
        var shown = vm.ShowReceiptAsync("T-1", "Beleg", "Transaktionsdetails");

        // Both print commands are enabled only for a non-empty receipt, so a failed load and an
        // empty receipt both keep them disabled.
        Assert.Equal(!string.IsNullOrEmpty(receipt), vm.PrintReceiptCommand.CanExecute(null));
        Assert.Equal(!string.IsNullOrEmpty(receipt), vm.PrintWithDeviceSelectionCommand.CanExecute(null));
        vm.CancelCommand.Execute(null);
        // Cancelling makes the shown overlay return false.
        Assert.False(await shown);
    }

    [Theory]
    [InlineData(false, "Druckfehler: Drucker nicht verfügbar.")]
    [InlineData(true, "Druckfehler: Beleg konnte nicht gedruckt werden.")]
    public async Task APrintFailureShowsADialogAndReenablesPrinting(bool available, string expected)
    {
        var api = new FakeApi { Receipt = _ => new GetReceiptsResponse { Receipt = "Beleg 1" } };
        var dialogs = new FakeDialogs();
        var vm = new ReceiptOverlayViewModel(api, new LogLines<ReceiptOverlayViewModel>(), new Printer(available), dialogs);
        _ = vm.ShowReceiptAsync("T-1", "Beleg", "Transaktionsdetails");

        await vm.PrintReceiptCommand.ExecuteAsync(null);

        // Exactly one dialog per failure.
        Assert.Equal([expected], dialogs.Errors);
        // The printing flag is reset even after the exception, so printing can be tried again.
        Assert.False(vm.IsPrinting);
        Assert.True(vm.PrintReceiptCommand.CanExecute(null));
    }
}
