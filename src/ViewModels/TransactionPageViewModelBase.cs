using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DranoRen.Common;
using DranoRen.Configuration;
using DranoRen.Extensions;
using DranoRen.Messages;
using DranoRen.Models;
using DranoRen.Services;
using DranoRen.Services.DialogService;
using DranoRen.Services.PaymentApiConnector.Responses;
using Refit;

namespace DranoRen.ViewModels;

/// <summary>
/// Shared logic of the charge and payment pages: a card read while the page is shown, an amount
/// typed on the keypad and checked against the card, and one transaction that ends in the receipt
/// overlay. Derived classes supply the check and the server call.
/// </summary>
public abstract partial class TransactionPageViewModelBase : ViewModelValidatorBase, IRecipient<CardChangedMessage>
{
    private const int GENERATED_REFERENCE_LENGTH = 8;

    protected readonly ICardService CardService;
    protected readonly IDialogService DialogService;
    protected readonly AppConfiguration AppConfiguration;

    protected TransactionPageViewModelBase(ICardService cardService, IDialogService dialogService, AppConfiguration appConfiguration)
    {
        CardService = cardService;
        DialogService = dialogService;
        AppConfiguration = appConfiguration;
    }

    protected Card? CurrentCard { get; private set; }

    [ObservableProperty] private string _cardNumber = string.Empty;
    [ObservableProperty] private string _balance = string.Empty;
    [ObservableProperty] private string _amount = string.Empty;

    /// <summary>
    /// The typed amount fails the card's check; marks the amount field. The banner shows the
    /// message and can be closed while the amount stays marked.
    /// </summary>
    [ObservableProperty] private bool _hasError;
    [ObservableProperty] private bool _showErrorBanner;
    [ObservableProperty] private string _errorMessage = string.Empty;

    [ObservableProperty] private bool _keypadEnabled;
    [ObservableProperty] private bool _canProcessTransaction;

    /// <summary>Title and message line of the receipt overlay after a transaction.</summary>
    protected abstract string ReceiptTitle { get; }
    protected abstract string ReceiptMessagePrefix { get; }

    protected abstract ValidationResult? ValidateAmount(Card card, decimal amount);

    public void ReadCard()
    {
        WeakReferenceMessenger.Default.Send(new StartCardReadingMessage());
    }

    public override void OnAppearing()
    {
        // Cards are only taken while the page is shown; a card read for another page is not ours.
        WeakReferenceMessenger.Default.Register<CardChangedMessage>(this);
    }

    public override void OnDisappearing()
    {
        WeakReferenceMessenger.Default.Send(new StopCardReadingMessage());
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }

    public void Receive(CardChangedMessage message)
    {
        if (string.IsNullOrEmpty(message.CardUid))
        {
            return;
        }

        _ = OnCardReadAsync(message.CardUid);
    }

    /// <summary>
    /// Loads and shows the card read. The charge page overrides this while it waits for an
    /// authorization card.
    /// </summary>
    protected virtual async Task OnCardReadAsync(string cardUid)
    {
        var loaded = false;
        await IsBusyForAsync(async ct =>
        {
            try
            {
                SetCurrentCard(await CardService.GetCardAsync(cardUid, ct));
                loaded = true;
            }
            catch (Exception)
            {
                SetCurrentCard(null);
            }
        });

        // Shown once the busy state is over, so the dialog is not held behind the busy overlay.
        if (!loaded)
        {
            await DialogService.ShowErrorAsync("Fehler", "Karteninformationen konnten nicht geladen werden. Bitte versuchen Sie es erneut.", "OK");
        }
    }

    [RelayCommand]
    private void CloseError()
    {
        ShowErrorBanner = false;
    }

    partial void OnAmountChanged(string value)
    {
        ValidateCurrentAmount();
    }

    protected override void OnIsBusyStateChanged(bool isBusy)
    {
        UpdateCommandState();
    }

    private void SetCurrentCard(Card? card)
    {
        CurrentCard = card;
        CardNumber = card?.Number ?? string.Empty;
        Balance = card?.CurrentBalance.FormatAsCurrencyString(card.CurrencyCode) ?? string.Empty;
        ValidateCurrentAmount();
    }

    /// <summary>
    /// Reads the amount as typed in the UI culture (de-DE: "12,50"); null when nothing usable was
    /// typed.
    /// </summary>
    protected decimal? ParseAmount()
    {
        return decimal.TryParse(Amount, NumberStyles.AllowDecimalPoint, CultureInfo.CurrentUICulture, out var amount)
            ? amount
            : null;
    }

    private void ValidateCurrentAmount()
    {
        var amount = ParseAmount();
        // Nothing or zero typed yet is no error to show, just nothing to process; "0," on the way
        // to "0,50" would otherwise flash the banner.
        var result = CurrentCard == null || amount is null or 0 ? null : ValidateAmount(CurrentCard, amount.Value);

        HasError = result != ValidationResult.Success;
        if (HasError)
        {
            ShowError(result!.ErrorMessage ?? string.Empty);
        }
        else
        {
            ShowErrorBanner = false;
            ErrorMessage = string.Empty;
        }

        UpdateCommandState();
    }

    private void UpdateCommandState()
    {
        KeypadEnabled = CurrentCard != null && !IsBusy;
        CanProcessTransaction = KeypadEnabled && !HasError && ParseAmount() is > 0;
    }

    protected void ShowError(string message)
    {
        ErrorMessage = message;
        ShowErrorBanner = true;
    }

    /// <summary>
    /// Runs one transaction for the current card and amount: reference, server call, new balance,
    /// receipt. A cancelled reference prompt ends it without a call.
    /// </summary>
    protected async Task ProcessTransactionAsync(Func<string, decimal, string, CancellationToken, Task<CreateTransactionResponse>> execute)
    {
        var card = CurrentCard;
        var amount = ParseAmount();
        if (card == null || amount == null)
        {
            return;
        }

        string? reference;
        if (AppConfiguration.ServerProvided.ActivateReference)
        {
            reference = await DialogService.ShowTextPromptAsync("Referenz", "Bitte geben Sie eine Referenz ein.", "OK");
            if (reference == null)
            {
                return;
            }
        }
        else
        {
            reference = RandomHelper.RandomString(GENERATED_REFERENCE_LENGTH);
        }

        CreateTransactionResponse? response = null;
        await IsBusyForAsync(async ct =>
        {
            try
            {
                response = await execute(card.Uid, amount.Value, reference, ct);
            }
            catch (ApiException ex)
            {
                ShowError(GetServerErrorMessage(ex));
            }
            catch (Exception)
            {
                ShowError("Die Transaktion konnte nicht durchgeführt werden. Bitte versuchen Sie es erneut.");
            }
        });

        if (response == null)
        {
            return;
        }

        card.UpdateBalance(response.BalanceAfterTransaction.Value);
        Balance = response.BalanceAfterTransaction.FormatAsCurrencyString();
        // Cleared after the balance is updated, so the next amount is checked against it.
        Amount = string.Empty;

        // Shown outside the busy state: the busy overlay would cover the receipt.
        await DialogService.ShowReceiptAsync(response.Number, ReceiptTitle,
            $"{ReceiptMessagePrefix} {response.TransactionAmount.FormatAsCurrencyString()}. Neues Guthaben: {Balance}");
    }

    /// <summary>
    /// The server explains a refusal in ErrorResult entries (one or a list); their message is what
    /// the merchant has to read.
    /// </summary>
    private static string GetServerErrorMessage(ApiException ex)
    {
        const string fallback = "Die Transaktion wurde vom Server abgelehnt.";
        var content = ex.Content?.Trim();
        if (string.IsNullOrEmpty(content))
        {
            return fallback;
        }

        try
        {
            var options = new JsonSerializerOptions(JsonSerializerDefaults.Web);
            var errors = content.StartsWith('[')
                ? JsonSerializer.Deserialize<List<ErrorResult>>(content, options)
                : [JsonSerializer.Deserialize<ErrorResult>(content, options)!];
            var message = string.Join(" ", errors?.Select(e => e.ErrorMessage) ?? []);
            return string.IsNullOrWhiteSpace(message) ? fallback : message;
        }
        catch (JsonException)
        {
            return fallback;
        }
    }
}
