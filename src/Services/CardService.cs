using System.Net;
using DranoRen.Models;
using DranoRen.Services.PaymentApiConnector;
using DranoRen.Services.PaymentApiConnector.Requests;
using DranoRen.Services.PaymentApiConnector.Responses;
using Refit;

namespace DranoRen.Services;

/// <summary>
/// Card operations over the authenticated payment API client; server refusals reach the caller as
/// Refit's ApiException, except for the deposit-authorization check, which answers false.
/// </summary>
public class CardService(IPaymentApiClientFactory paymentApiClientFactory) : ICardService
{
    private readonly IPaymentApiClientFactory _paymentApiClientFactory = paymentApiClientFactory;

    public async Task<Card> GetCardAsync(string cardUid, CancellationToken ct)
    {
        var response = await _paymentApiClientFactory.CreateClient().GetCardAsync(cardUid, ct);
        return Card.FromResponse(response);
    }

    public Task<CreateTransactionResponse> ChargeCardAsync(string cardUid, decimal amount, string reference, string? internalReference = null, string? authCardUid = null, CancellationToken ct = default)
    {
        return _paymentApiClientFactory.CreateClient().CreateChargeAsync(new CreateChargeRequest
        {
            CardUid = cardUid,
            Amount = amount,
            Reference = reference,
            InternalReference = internalReference,
            AuthCardUid = authCardUid
        }, ct);
    }

    public Task<CreateTransactionResponse> PayCardAsync(string cardUid, decimal amount, string reference, string? internalReference = null, CancellationToken ct = default)
    {
        return _paymentApiClientFactory.CreateClient().CreatePaymentAsync(new CreatePaymentRequest
        {
            CardUid = cardUid,
            Amount = amount,
            Reference = reference,
            InternalReference = internalReference
        }, ct);
    }

    public async Task<bool> IsCardAuthorizedForDepositAsync(string cardUid, CancellationToken ct = default)
    {
        try
        {
            // The endpoint has no body: success grants the right.
            await _paymentApiClientFactory.CreateClient().IsCardAuthorizedForDepositAsync(cardUid, ct);
            return true;
        }
        catch (ApiException ex) when ((int)ex.StatusCode is >= 400 and < 500 && ex.StatusCode != HttpStatusCode.Unauthorized)
        {
            // A client error is the server refusing this card (unknown or without the right); a
            // rejected token or a server fault is no answer about the card and is passed on.
            return false;
        }
    }
}
