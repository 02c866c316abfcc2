using DranoRen.Models;
using DranoRen.Services.PaymentApiConnector;
using DranoRen.Services.PaymentApiConnector.Responses;

namespace DranoRen.Services;

/// <summary>
/// Service for card-related operations.
/// </summary>
public interface ICardService
{
    /// <summary>
    /// Retrieves card information by card UID.
    /// </summary>
    /// <param name="cardUid">The card UID to retrieve.</param>
    /// <param name="ct">Cancellation token.</param>
    /// <returns>Card information.</returns>
    Task<Card> GetCardAsync(string cardUid, CancellationToken ct);

    /// <summary>
    /// Charges a card for the specified amount.
    /// </summary>
    /// <param name="cardUid">The card UID to charge.</param>
    /// <param name="amount">The amount to charge.</param>
    /// <param name="reference">The transaction reference.</param>
    /// <param name="internalReference">Optional internal reference.</param>
    /// <param name="ct">Cancellation token.</param>
    /// <returns>Transaction result.</returns>
    Task<CreateTransactionResponse> ChargeCardAsync(string cardUid, decimal amount, string reference, string? internalReference = null, string? authCardUid = null, CancellationToken ct = default);

    /// <summary>
    /// Processes a payment from a card (deducts amount from card balance).
    /// </summary>
    /// <param name="cardUid">The card UID to charge.</param>
    /// <param name="amount">The amount to charge.</param>
    /// <param name="reference">The transaction reference.</param>
    /// <param name="internalReference">Optional internal reference.</param>
    /// <param name="ct">Cancellation token.</param>
    /// <returns>Transaction result.</returns>
    Task<CreateTransactionResponse> PayCardAsync(string cardUid, decimal amount, string reference, string? internalReference = null, CancellationToken ct = default);

    /// <summary>
    /// Checks if a card is authorized to perform deposits.
    /// </summary>
    /// <param name="cardUid">The card UID to check.</param>
    /// <param name="ct">Cancellation token.</param>
    /// <returns>True if the card is authorized for deposits, false otherwise.</returns>
    Task<bool> IsCardAuthorizedForDepositAsync(string cardUid, CancellationToken ct = default);
}
