using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DranoRen.Configuration;
using DranoRen.Messages;
using DranoRen.Models;
using DranoRen.Services;
using DranoRen.Services.DialogService;

namespace DranoRen.ViewModels;

/// <summary>
/// Tops up the card read. A device whose token lacks the deposit right needs an authorization card
/// for each charge: the overlay switches to its authorization mode, and the next card read is that
/// card instead of a customer's.
/// </summary>
public partial class ChargePageViewModel : TransactionPageViewModelBase, IRecipient<CardReadingStateChangedMessage>
{
    /// <summary>
    /// Bound to the page's read-card overlay; Authorization while an authorization card is awaited.
    /// </summary>
    [ObservableProperty] private OverlayMode _readCardOverlayMode = OverlayMode.Transaction;

    public ChargePageViewModel(ICardService cardService, IDialogService dialogService, AppConfiguration appConfiguration)
        : base(cardService, dialogService, appConfiguration)
    {
    }

    protected override string ReceiptTitle => "Aufladung erfolgreich";
    protected override string ReceiptMessagePrefix => "Aufgeladen:";

    protected override ValidationResult? ValidateAmount(Card card, decimal amount) => card.ValidateChargeAmount(amount);

    [RelayCommand]
    private async Task Charge()
    {
        if (!CanProcessTransaction)
        {
            return;
        }

        if (!AppConfiguration.HasPermission(PermissionConstants.DEPOSIT))
        {
            // The mode is set before the read starts, so the overlay already shows the
            // authorization card and text when the Reading state arrives.
            ReadCardOverlayMode = OverlayMode.Authorization;
            ReadCard();
            return;
        }

        await ChargeAsync(null);
    }

    private Task ChargeAsync(string? authCardUid)
    {
        return ProcessTransactionAsync((cardUid, amount, reference, ct) =>
            CardService.ChargeCardAsync(cardUid, amount, reference, authCardUid: authCardUid, ct: ct));
    }

    protected override async Task OnCardReadAsync(string cardUid)
    {
        if (ReadCardOverlayMode != OverlayMode.Authorization)
        {
            await base.OnCardReadAsync(cardUid);
            return;
        }

        // One authorization card per charge: whatever its answer, the next card read is a
        // customer's again.
        ReadCardOverlayMode = OverlayMode.Transaction;

        bool? authorized = null;
        await IsBusyForAsync(async ct =>
        {
            try
            {
                authorized = await CardService.IsCardAuthorizedForDepositAsync(cardUid, ct);
            }
            catch (Exception)
            {
                // Left null: no answer about the card.
            }
        });

        if (authorized == null)
        {
            ShowError("Die Autorisierungskarte konnte nicht geprüft werden. Bitte versuchen Sie es erneut.");
            return;
        }

        if (authorized == false)
        {
            await DialogService.ShowErrorAsync("Autorisierung abgelehnt", "Diese Karte ist nicht zur Autorisierung von Aufladungen berechtigt.", "OK");
            return;
        }

        await ChargeAsync(cardUid);
    }

    public void Receive(CardReadingStateChangedMessage message)
    {
        // Cancel on the authorization overlay stops the read; that, or a failed read, ends the
        // charge without an authorization card.
        if (message.State.Status is CardReadingStatus.Cancelled or CardReadingStatus.Error)
        {
            ReadCardOverlayMode = OverlayMode.Transaction;
        }
    }

    public override void OnAppearing()
    {
        base.OnAppearing();
        WeakReferenceMessenger.Default.Register<CardReadingStateChangedMessage>(this);
    }

    public override void OnDisappearing()
    {
        base.OnDisappearing();
        ReadCardOverlayMode = OverlayMode.Transaction;
    }
}
