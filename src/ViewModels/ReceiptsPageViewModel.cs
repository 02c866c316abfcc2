using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DranoRen.Services;
using DranoRen.Services.DialogService;
using DranoRen.Services.PaymentApiConnector;

namespace DranoRen.ViewModels;

/// <summary>
/// ViewModel for the Receipts page.
/// </summary>
public partial class ReceiptsPageViewModel : ViewModelBase
{
    /// <summary>
    /// Number of receipts asked for in each request; it is sent as PageSize.
    /// </summary>
    private const int PAGE_SIZE = 25;
    
    private readonly IPaymentApiClientFactory _paymentApiClientFactory;
    private readonly IDialogService _dialogService;
    
    /// <summary>
    /// Starts true so LoadMoreReceiptsAsync can run before any load. With _currentPage at 0 it then
    /// requests page 1.
    /// </summary>
    private bool _hasNextPage = true;
    
    /// <summary>
    /// A collection of the receipts.
    /// </summary>
    [ObservableProperty] 
    private ObservableCollection<ReceiptItemViewModel> _receipts = [];

    /// <summary>
    /// True if the list has no receipts; otherwise, false.
    /// </summary>
    public bool HasNoReceipts => Receipts?.Count == 0;
    
    /// <summary>
    /// Holds a value indicating whether the list is currently refreshing.
    /// </summary>
    [ObservableProperty]
    private bool _isRefreshing;
    
    /// <summary>
    /// Holds a value indicating whether more receipts are being loaded.
    /// </summary>
    [ObservableProperty]
    private bool _isLoadingMore;
    
    /// <summary>
    /// Holds a value indicating whether there are more receipts to load.
    /// </summary>
    [ObservableProperty] 
    private bool _hasMoreItems;

    /// <summary>
    /// Holds a value indicating whether the end of the list has been reached.
    /// </summary>
    [ObservableProperty]
    private bool _isAtEndOfList;

    /// <summary>
    /// Holds a value indicating whether the user has scrolled down the list; a page appearing then
    /// does not reload it under them.
    /// </summary>
    [ObservableProperty]
    private bool _isUserScrolling;

    // Written out because the generator would strip the "On" from a method named OnUserScrollDown.
    public IRelayCommand OnUserScrollDownCommand => new RelayCommand(() => IsUserScrolling = true);

    public IRelayCommand OnUserScrollUpCommand => new RelayCommand(() => IsUserScrolling = false);
    
    /// <summary>
    /// Holds the current page number.
    /// </summary>
    private int _currentPage;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReceiptsPageViewModel"/> class.
    /// </summary>
    /// <param name="paymentApiClientFactory"></param>
    /// <param name="dialogService"></param>
    public ReceiptsPageViewModel(
        IPaymentApiClientFactory paymentApiClientFactory, 
        IDialogService dialogService)
    {
        _paymentApiClientFactory = paymentApiClientFactory;
        _dialogService = dialogService;
    }

    /// <summary>
    /// Resets the paging state, reloads the first page of receipts and updates additional UI-related state.
    /// </summary>
    /// <param name="ct"></param>
    [RelayCommand]
    public async Task RefreshReceiptsAsync(CancellationToken ct)
    {
        try
        {
            IsRefreshing = true;

            // Paging stays closed until the first page's response sets these flags again. If that
            // request fails, they keep these values and no further page is requested.
            _currentPage = 0;
            _hasNextPage = false;

            HasMoreItems = false;
            IsAtEndOfList = true;
            
            await LoadReceiptsAsync(ct);
        }
        finally
        {
            // Runs also when the load throws or is canceled, so the refresh indicator always
            // stops.
            IsRefreshing = false;
        }
    }

    /// <summary>
    /// Invokes the <see cref="LoadReceiptsInternalAsync"/> method (for the first page) and updates the <see cref="Receipts"/> collection with the results.
    /// </summary>
    /// <param name="ct"></param>
    [RelayCommand]
    public async Task LoadReceiptsAsync(CancellationToken ct)
    {
        // Returns without loading while any busy work is running, including a page being appended.
        if (IsBusy)
        {
            return;
        }
        
        await IsBusyForAsync(async t =>
        {
            var receipts = await LoadReceiptsInternalAsync(1, t);

            // Null means the load failed and an error dialog was started; the current list is kept
            // as it is.
            if (receipts is null)
            {
                return;
            }
            
            Receipts = new ObservableCollection<ReceiptItemViewModel>(receipts);
            
            // HasNoReceipts is computed from Receipts and has no generated change notification, so
            // it is raised by hand after every replace or append.
            MainThreadInvoker.BeginInvoke(() => OnPropertyChanged(nameof(HasNoReceipts)));
        }, ct);
    }

    /// <summary>
    /// Invokes the <see cref="LoadReceiptsInternalAsync"/> method (for the next page) and appends the results to the <see cref="Receipts"/> collection.
    /// </summary>
    /// <param name="ct"></param>
    [RelayCommand]
    public async Task LoadMoreReceiptsAsync(CancellationToken ct)
    {
        if (!_hasNextPage || IsBusy || IsLoadingMore)
        {
            return;
        }

        IsLoadingMore = true;

        await IsBusyForAsync(async t =>
        {
            // Requests the page after the last one loaded. After a refresh that loaded page 1,
            // this is 2.
            var receipts = await LoadReceiptsInternalAsync(_currentPage + 1, t);

            if (receipts is not null)
            {
                foreach (var receipt in receipts)
                {
                    Receipts.Add(receipt);
                }
                
                MainThreadInvoker.BeginInvoke(() => OnPropertyChanged(nameof(HasNoReceipts)));
            }
            
            // Reached on failure too, because LoadReceiptsInternalAsync reports errors by
            // returning null instead of throwing.
            IsLoadingMore = false;
        }, ct);
    }

    /// <summary>
    /// Loads a page of the receipts of the last day.
    /// </summary>
    /// <param name="page">The page number to load (should be 1 for the first page).</param>
    /// <param name="ct">A token to cancel any pending requests.</param>
    /// <returns></returns>
    private async Task<IReadOnlyCollection<ReceiptItemViewModel>?> LoadReceiptsInternalAsync(int page, CancellationToken ct)
    {
        try
        {
            var client = _paymentApiClientFactory.CreateClient();

            // StartDate is computed again for each page, so each page's window reaches 24 hours
            // back from the time of its own request.
            var request = new GetTransactionsRequest
            {
                PageNumber = page, 
                PageSize = PAGE_SIZE, 
                StartDate = DateTime.UtcNow.AddDays(-1)
            };
            
            var result = await client.GetTransactionsAsync(request, ct);

            // Set the current page only once it has arrived, so a failed page is asked for again.
            _currentPage = page;
            
            // HasMoreItems and IsAtEndOfList are always set as opposites, both following
            // _hasNextPage.
            _hasNextPage = result.HasNextPage;
            HasMoreItems = _hasNextPage;
            IsAtEndOfList = !_hasNextPage; 

            // IsSuccess is true only for TransactionState.Success. ShowReceiptDetailsAsync opens a
            // receipt only for those.
            return result.Items
                .Select(transaction => new ReceiptItemViewModel()
                {
                    Type = GetTransactionTypeDisplayName(transaction.Type),
                    TransactionType = transaction.Type,
                    Number = transaction.Number,
                    DateTime = transaction.Timestamp,
                    IsSuccess = transaction.TransactionState == TransactionState.Success,
                    Amount = new Services.PaymentApiConnector.Responses.Money
                    {
                        Value = transaction.Amount,
                        Currency = transaction.Currency
                    }
                })
                .ToList();
        }
        catch (Exception)
        {
            // The catch also takes cancellation, so a canceled load shows this dialog too. The
            // dialog is not awaited, so null is returned while it is still open.
            _ = _dialogService.ShowErrorAsync("Fehler", "Beim Laden der Belege ist ein Fehler aufgetreten. Bitte versuchen Sie es später erneut.", "OK");
        }

        return null;
    }
    
    /// <summary>
    /// Shows the receipt details.
    /// </summary>
    [RelayCommand]
    public async Task ShowReceiptDetailsAsync(ReceiptItemViewModel? receipt)
    {
        if (receipt is null)
        {
            return;
        }

        // A receipt with no number or from a failed transaction gets only this notice, which is
        // not awaited.
        if (receipt.Number is null || !receipt.IsSuccess)
        {
            _ = _dialogService.ShowMessageAsync("Information", "Für diese Transaktion ist kein Beleg verfügbar.", "OK");
            return;
        }

        // Show the receipt.
        await _dialogService.ShowReceiptAsync(receipt.Number, "Beleg", "Transaktionsdetails");
    }
    
    /// <summary>
    /// Gets the display name of a transaction type.
    /// </summary>
    private static string GetTransactionTypeDisplayName(TransactionType type)
    {
        // Any type not listed falls back to "Unbekannt".
        return type switch
        {
            TransactionType.Deposit => "Aufladung",
            TransactionType.Payment => "Zahlung",
            TransactionType.Withdrawal => "Auszahlung",
            _ => "Unbekannt"
        };
    }
}
