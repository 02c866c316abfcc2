using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using DranoRen.Services.PaymentApiConnector;
using DranoRen.Services.DialogService;
using DranoRen.Services.PrintService;

namespace DranoRen.ViewModels;

/// <summary>
/// ViewModel for the receipt overlay.
/// </summary>
public partial class ReceiptOverlayViewModel : ViewModelBase
{
    private readonly IPaymentApiClientFactory _paymentApiClientFactory;
    private readonly ILogger<ReceiptOverlayViewModel> _logger;
    private readonly IPrintService _printService;
    private readonly IDialogService _dialogService;

    [ObservableProperty]
    private bool _hasReceiptContent;

    [ObservableProperty]
    private bool _isVisible;

    [ObservableProperty]
    private bool _isPrinting;

    /// <summary>
    /// The variation selector U+FE0F requests the emoji form of the printer glyph.
    /// </summary>
    private const string ICON_PRINT = "🖨\uFE0F";
    private const string ICON_PRINT_SUCCESS = "✅";

    [ObservableProperty]
    private string _printButtonIcon = ICON_PRINT;

    [ObservableProperty]
    private string _receiptContent = string.Empty;

    [ObservableProperty]
    private string _transactionNumber = string.Empty;

    [ObservableProperty]
    private string _title = string.Empty;

    [ObservableProperty]
    private string _message = string.Empty;

    private TaskCompletionSource<bool>? _completionSource;

    public ReceiptOverlayViewModel(
        IPaymentApiClientFactory paymentApiClientFactory,
        ILogger<ReceiptOverlayViewModel> logger,
        IPrintService printService,
        IDialogService dialogService)
    {
        _paymentApiClientFactory = paymentApiClientFactory;
        _logger = logger;
        _printService = printService;
        _dialogService = dialogService;
    }

    /// <summary>
    /// Shows the receipt overlay and waits for user confirmation.
    /// </summary>
    public async Task<bool> ShowReceiptAsync(
        string transactionNumber,
        string title,
        string message,
        CancellationToken ct = default)
    {
        // Throws before any property changes, so the overlay stays hidden.
        ArgumentException.ThrowIfNullOrEmpty(transactionNumber);

        // Replaced on every call; only the latest caller is completed by Confirm or Cancel.
        _completionSource = new TaskCompletionSource<bool>();

        // Set properties
        TransactionNumber = transactionNumber;
        Title = title;
        Message = message;
        IsVisible = true;

        // Load receipt (don't await, load in background)
        _ = LoadReceiptAsync(transactionNumber, ct);

        // Wait for user decision
        return await _completionSource.Task;
    }

    /// <summary>
    /// Prints the current receipt.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanPrint))]
    private async Task PrintReceiptAsync()
    {
        await ExecutePrintAsync(false);
    }

    /// <summary>
    /// Prints the current receipt with device selection.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanPrint))]
    private async Task PrintWithDeviceSelectionAsync()
    {
        await ExecutePrintAsync(true);
    }

    /// <summary>
    /// Executes the print operation.
    /// </summary>
    private async Task ExecutePrintAsync(bool forceDeviceSelection)
    {
        IsPrinting = true;

        try
        {
            var printerAvailable = await _printService.IsAvailableAsync();
            if (!printerAvailable)
            {
                await _dialogService.ShowErrorAsync(
                    "Druckfehler",
                    "Drucker nicht verfügbar.",
                    "OK");
                // Returning still runs the finally block, which clears IsPrinting.
                return;
            }

            // A false result shows no dialog; only the icon reset in the finally block follows.
            var success = await _printService.PrintAsync(ReceiptContent, forceDeviceSelection);

            if (success)
            {
                PrintButtonIcon = ICON_PRINT_SUCCESS;
                // Cleared before the delay so both print commands re-enable while the success icon
                // stays up for two seconds; the finally block then restores the print icon.
                IsPrinting = false;
                await Task.Delay(TimeSpan.FromSeconds(2));
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error printing receipt");
            await _dialogService.ShowErrorAsync(
                "Druckfehler",
                "Beleg konnte nicht gedruckt werden.",
                "OK");
        }
        finally
        {
            IsPrinting = false;
            PrintButtonIcon = ICON_PRINT;
        }
    }

    /// <summary>
    /// Confirms and closes the overlay.
    /// </summary>
    [RelayCommand]
    private void Confirm()
    {
        // Reset runs before SetResult so the overlay is hidden and its state cleared before the
        // awaiting caller resumes.
        Reset();
        // Cleared before completing, so a second Confirm or Cancel is skipped by the null check
        // instead of completing the same source twice, which would throw, and a caller that opens
        // the overlay again at once keeps its new source.
        Interlocked.Exchange(ref _completionSource, null)?.SetResult(true);
    }

    /// <summary>
    /// Cancels and closes the overlay.
    /// </summary>
    [RelayCommand]
    private void Cancel()
    {
        Reset();
        Interlocked.Exchange(ref _completionSource, null)?.SetResult(false);
    }

    /// <summary>
    /// Resets the ViewModel to initial state.
    /// </summary>
    private void Reset()
    {
        IsVisible = false;
        IsPrinting = false;
        ReceiptContent = string.Empty;
        TransactionNumber = string.Empty;
        HasReceiptContent = false;

        PrintButtonIcon = ICON_PRINT;
    }

    /// <summary>
    /// Not observable itself, so the change handlers for both inputs must notify the commands.
    /// </summary>
    public bool CanPrint
    {
        get => HasReceiptContent && !IsPrinting;
    }

    /// <summary>
    /// Both print commands depend on this flag through CanPrint.
    /// </summary>
    partial void OnHasReceiptContentChanged(bool value)
    {
        PrintReceiptCommand.NotifyCanExecuteChanged();
        PrintWithDeviceSelectionCommand.NotifyCanExecuteChanged();
    }

    partial void OnIsPrintingChanged(bool value)
    {
        PrintReceiptCommand.NotifyCanExecuteChanged();
        PrintWithDeviceSelectionCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Loads the receipt from API.
    /// </summary>
    private async Task LoadReceiptAsync(string transactionNumber, CancellationToken ct = default)
    {
        await IsBusyForAsync(async (t) =>
        {
            try
            {
                var client = _paymentApiClientFactory.CreateClient();
                var response = await client.GetReceiptAsync(transactionNumber, t);

                // Closed, or opened for another transaction, meanwhile: this receipt is not shown.
                if (TransactionNumber != transactionNumber)
                {
                    return;
                }

                // Null or empty content leaves HasReceiptContent false, which keeps printing
                // disabled.
                ReceiptContent = response.Receipt;

                if (string.IsNullOrEmpty(ReceiptContent))
                {
                    _logger.LogWarning(
                        "No receipt content available for transaction: {TransactionNumber}",
                        transactionNumber);

                    HasReceiptContent = false;
                    return;
                }

                HasReceiptContent = true;
            }
            catch (Exception ex)
            {
                _logger.LogError(
                    ex,
                    "Error loading receipt for transaction: {TransactionNumber}",
                    transactionNumber);

                // Load errors are only logged; the overlay stays open with printing disabled until
                // the merchant confirms or cancels. A late error leaves another transaction's
                // receipt printable.
                if (TransactionNumber == transactionNumber)
                {
                    HasReceiptContent = false;
                }
            }
        }, ct);
    }
}
