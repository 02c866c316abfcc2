/*
 * Runs a two-step printer choice dialog and returns the user's choice to whoever opened it.
 * ShowPickerAsync opens the dialog and returns a task that finishes only when the user picks the
 * system printer, confirms a Bluetooth device or cancels. The pending TaskCompletionSource in
 * _completionSource is the shared state. It is stored with CompareExchange, so a second open gets
 * null at once. Each finishing command takes it out with Exchange, so only the first one completes
 * the task. Choosing Bluetooth moves to the device step and loads paired devices into Options, and
 * Reset queues the clearing of all dialog state on the main thread.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using DranoRen.Models;
using DranoRen.Services;
using DranoRen.Services.BluetoothService;
using DranoRen.ViewModels;

namespace DranoRen.ViewModels;

public partial class PrinterPickerViewModel : ViewModelBase
{
    private readonly IBluetoothDiscoveryService _discoveryService;
    private readonly ILogger<PrinterPickerViewModel> _logger;

    [ObservableProperty]
    public partial bool IsVisible { get; set; }

    [ObservableProperty]
    public partial string StatusMessage { get; set; } = string.Empty;

    [ObservableProperty]
    public partial bool HasOptions { get; set; }

    /// <summary>
    /// Changing the selection makes ConfirmSelectionCommand re-check CanConfirm, so the confirm
    /// action is enabled only while an option is highlighted.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmSelectionCommand))]
    public partial PrinterOption? SelectedOption { get; set; }

    [ObservableProperty]
    public partial bool RememberChoice { get; set; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsMethodSelectionStep))]
    [NotifyPropertyChangedFor(nameof(IsDevicePickerStep))]
    [NotifyPropertyChangedFor(nameof(CanShowConfirmButton))]
    public partial PrinterPickerStep CurrentStep { get; set; }

    public bool IsMethodSelectionStep => CurrentStep == PrinterPickerStep.MethodSelection;

    public bool IsDevicePickerStep => CurrentStep == PrinterPickerStep.BluetoothDevicePicker;

    /// <summary>
    /// The base class's busy-change hook also raises this property, so the button hides while the
    /// device list is loading.
    /// </summary>
    public bool CanShowConfirmButton => IsDevicePickerStep && !IsBusy;

    public bool CanConfirm => SelectedOption is not null;

    public ObservableCollection<PrinterOption> Options { get; } = [];

    /// <summary>
    /// Non-null only while a picker session is open and a caller is waiting, and set back to null
    /// as soon as any finishing command runs. Load results that arrive after that are dropped by
    /// the null checks in LoadOptionsAsync and UpdateOptionList.
    /// </summary>
    private TaskCompletionSource<PrinterPickerResult?>? _completionSource;

    private static readonly PrinterOption SystemPrinterOption = new()
    {
        Name = "Systemdrucker",
        Subtitle = "Android-Druckdialog",
        Type = PrinterType.SystemPrinter,
        BluetoothDevice = null,
    };

    public PrinterPickerViewModel(
        IBluetoothDiscoveryService discoveryService,
        ILogger<PrinterPickerViewModel> logger)
    {
        _discoveryService = discoveryService;
        _logger = logger;
    }

    protected override void OnIsBusyStateChanged(bool isBusy) =>
        OnPropertyChanged(nameof(CanShowConfirmButton));

    public Task<PrinterPickerResult?> ShowPickerAsync()
    {
        // RunContinuationsAsynchronously keeps the awaiting caller's continuation from running
        // inline inside TrySetResult in a command handler.
        var tcs = new TaskCompletionSource<PrinterPickerResult?>(TaskCreationOptions.RunContinuationsAsynchronously);
        // The field is set only if it was null; a non-null result means another session is still
        // open and its caller keeps waiting.
        var existing = Interlocked.CompareExchange(ref _completionSource, tcs, null);
        if (existing is not null)
        {
            _logger.LogWarning("Printer picker is already open");
            return Task.FromResult<PrinterPickerResult?>(null);
        }

        CurrentStep = PrinterPickerStep.MethodSelection;
        IsVisible = true;
        return tcs.Task;
    }

    [RelayCommand]
    private async Task SelectPrintMethodAsync(PrinterType method)
    {
        if (method == PrinterType.SystemPrinter)
        {
            _logger.LogInformation("User selected Android system printer");
            // RememberChoice is read before Reset, so the result does not depend on when Reset's
            // queued clearing runs.
            var rememberSystem = RememberChoice;
            // If Cancel or Confirm runs at the same time, one of them gets null, and its
            // TrySetResult call does nothing.
            var tcsSystem = Interlocked.Exchange(ref _completionSource, null);
            Reset();
            tcsSystem?.TrySetResult(new PrinterPickerResult
            {
                SelectedPrinter = SystemPrinterOption,
                RememberDevice = rememberSystem,
            });
            return;
        }

        _logger.LogDebug("User selected Bluetooth — loading device list");
        CurrentStep = PrinterPickerStep.BluetoothDevicePicker;
        await LoadOptionsAsync();
    }

    [RelayCommand]
    private void BackToMethodSelection()
    {
        _logger.LogDebug("User navigated back to print method selection");
        // Clearing SelectedOption here also disables the confirm command when the user goes back
        // to the method step.
        MainThreadInvoker.BeginInvoke(() =>
        {
            CurrentStep = PrinterPickerStep.MethodSelection;
            Options.Clear();
            HasOptions = false;
            StatusMessage = string.Empty;
            SelectedOption = null;
        });
    }

    [RelayCommand]
    private async Task RefreshOptionsAsync()
    {
        // The flag makes LoadOptionsAsync wait 500 ms before querying devices, but only for a
        // manual refresh.
        _isRefreshing = true;
        await LoadOptionsAsync();
        _isRefreshing = false;
    }

    [RelayCommand]
    private void SelectOption(PrinterOption option)
    {
        _logger.LogDebug("User highlighted printer option: {Name}", option.Name);
        SelectedOption = option;
    }

    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private void ConfirmSelection()
    {
        // The null-forgiving read relies on CanExecute being CanConfirm, so this only runs while
        // an option is selected.
        var selected = SelectedOption!;
        var remember = RememberChoice;
        _logger.LogInformation("User confirmed printer: {Name}, Remember: {Remember}", selected.Name, remember);

        var tcs = Interlocked.Exchange(ref _completionSource, null);
        Reset();
        tcs?.TrySetResult(new PrinterPickerResult
        {
            SelectedPrinter = selected,
            RememberDevice = remember,
        });
    }

    private bool _isRefreshing;

    [RelayCommand]
    private void ToggleRememberChoice() => RememberChoice = !RememberChoice;

    [RelayCommand]
    private void Cancel()
    {
        _logger.LogInformation("User cancelled printer picker");
        var tcs = Interlocked.Exchange(ref _completionSource, null);
        Reset();
        tcs?.TrySetResult(null);
    }

    private async Task LoadOptionsAsync()
    {
        // The load cannot be cancelled. A Cancel during loading only closes the dialog, and the
        // late result is then ignored.
        await IsBusyForLongRunningOperationAsync(async _ =>
        {
            if (_isRefreshing)
            {
                await Task.Delay(500);
            }

            // The device query and all changes to Options run through MainThreadInvoker, since
            // Options is the collection the view binds to.
            await MainThreadInvoker.InvokeAsync(async () =>
            {
                try
                {
                    var btDevices = await _discoveryService.GetPairedDevicesAsync();
                    UpdateOptionList(btDevices);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error loading paired Bluetooth devices");
                    // If the picker has already been closed, the error is only logged and the
                    // dialog state stays as Reset left it.
                    if (_completionSource is null)
                    {
                        return;
                    }
                    Options.Clear();
                    HasOptions = false;
                    StatusMessage = "Bluetooth-Drucker konnten nicht geladen werden.";
                }
            });
        }, CancellationToken.None);
    }

    private void UpdateOptionList(List<BluetoothDeviceInfo> btDevices)
    {
        if (_completionSource is null)
        {
            return;
        }

        var newOptions = btDevices.Select(d => new PrinterOption
        {
            Name = d.Name,
            Subtitle = d.Address,
            Type = PrinterType.Bluetooth,
            BluetoothDevice = d,
        }).ToList();

        // The collection is rebuilt only on a real change. For example, if devices at addresses X
        // and Y return again in the same order, Options keeps the same items, so SelectedOption
        // still points to one of them.
        if (OptionsChanged(newOptions))
        {
            Options.Clear();
            foreach (var option in newOptions)
            {
                Options.Add(option);
            }
        }

        HasOptions = Options.Count > 0;
        StatusMessage = btDevices.Count == 0 ? "Keine Bluetooth-Drucker gefunden." : string.Empty;
    }

    /// <summary>
    /// A list counts as changed if its length differs, or if any position differs in Type or
    /// Subtitle (the device address). A renamed device alone does not count, but the same addresses
    /// in a new order do.
    /// </summary>
    private bool OptionsChanged(List<PrinterOption> newOptions)
    {
        if (Options.Count != newOptions.Count)
        {
            return true;
        }

        for (int i = 0; i < newOptions.Count; i++)
        {
            var existingOption = Options[i];
            var newOption = newOptions[i];
            if (existingOption.Type != newOption.Type || !string.Equals(existingOption.Subtitle, newOption.Subtitle))
            {
                return true;
            }
        }

        return false;
    }

    private void Reset()
    {
        // Reset only queues the clearing, so callers read SelectedOption and RememberChoice before
        // calling it.
        MainThreadInvoker.BeginInvoke(() =>
        {
            IsVisible = false;
            CurrentStep = PrinterPickerStep.MethodSelection;
            Options.Clear();
            HasOptions = false;
            StatusMessage = string.Empty;
            SelectedOption = null;
            // Clearing RememberChoice means each new session starts with the option unchecked.
            RememberChoice = false;
        });
    }
}
