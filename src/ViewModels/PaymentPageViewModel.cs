/*
 * Takes payments: the base class loads the card read and checks the typed amount through
 * ValidateAmount, and the Payment command hands the server call to ProcessTransactionAsync, which
 * asks for or generates the reference and shows the receipt.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.Input;
using DranoRen.Configuration;
using DranoRen.Models;
using DranoRen.Services;
using DranoRen.Services.DialogService;

namespace DranoRen.ViewModels;

/// <summary>
/// Takes a payment from the card read.
/// </summary>
public partial class PaymentPageViewModel : TransactionPageViewModelBase
{
    public PaymentPageViewModel(ICardService cardService, IDialogService dialogService, AppConfiguration appConfiguration)
        : base(cardService, dialogService, appConfiguration)
    {
    }

    protected override string ReceiptTitle => "Zahlung erfolgreich";
    protected override string ReceiptMessagePrefix => "Bezahlt:";

    /// <summary>
    /// Run by the base class whenever the amount or card changes; a failed result marks the amount
    /// and blocks the command.
    /// </summary>
    protected override ValidationResult? ValidateAmount(Card card, decimal amount) => card.ValidatePaymentAmount(amount);

    [RelayCommand]
    private async Task Payment()
    {
        if (!CanProcessTransaction)
        {
            return;
        }

        // The base class supplies the card UID, parsed amount, reference and cancellation token.
        await ProcessTransactionAsync((cardUid, amount, reference, ct) =>
            CardService.PayCardAsync(cardUid, amount, reference, ct: ct));
    }
}
