using Refit;
using DranoRen.Services.PaymentApiConnector.Responses;
using DranoRen.Services.PaymentApiConnector.Requests;

namespace DranoRen.Services.PaymentApiConnector;

#region Domain, no representation in payment service

/// <summary>
/// This exists only in the app domain and is not sent to the payment service as-is.
/// </summary>
public enum TransactionState
{
    //Unknown state, only in error cases
    Unknown,
    //Everything is set
    Created,
    // Cancelled by merchant
    Cancelled,
    //Transaction successfully finished
    Success,
    //Technical fault during processing
    Failed,
}

/// <summary>
/// A client-side classification, not a field of the payment service.
/// </summary>
public enum TransactionType
{
    //Unknown state, only in error cases
    Unknown,
    //Top-up of the card's balance
    Deposit,
    //Payment when purchasing
    Payment,
    //Withdrawal from the card
    Withdrawal
}
#endregion


/*
 * API authentication related models
 */
public interface IPaymentApiUnauthenticatedClient
{
    /// <summary>
    /// This is on the unauthenticated client because tokens come from here; putting it behind the
    /// bearer handler would make token fetching recursive.
    /// </summary>
    [Post("/api/v1/token")]
    Task<AuthenticateResponse> Authenticate(AuthenticateRequest authenticateRequest, CancellationToken ct = default);

    /*
     * Check status of payment service
     */
    [Get("/api/v1/ping")]
    Task<string> Ping(CancellationToken ct = default);
}


/*
 * Client required semantics: request/response
 */
public interface IPaymentApiAuthenticatedClient
{
    /*
     * Create a charge transaction
     */
    [Post("/api/v1/charge")]
    Task<CreateTransactionResponse> CreateChargeAsync([Body] CreateChargeRequest request, CancellationToken ct = default);


    /*
     * Create a payment transaction
     */
    [Post("/api/v1/payment")]
    Task<CreateTransactionResponse> CreatePaymentAsync([Body] CreatePaymentRequest request, CancellationToken ct = default);

    /*
     * Get card information
     */
    [Get("/api/v1/cards/{cardUid}")]
    Task<GetCardResponse> GetCardAsync(string cardUid, CancellationToken ct = default);

    /*
     * Get last successful transaction receipt
     */
    [Get("/api/v1/transactions/{transactionNumber}/receipt")]
    Task<GetReceiptsResponse> GetReceiptAsync(string transactionNumber, CancellationToken ct = default);

    /*
     * Get page of transactions for tenant.
     */
    [Get("/api/v1/transactions/")]
    Task<PaginatedList<GetTransactionsResponse>> GetTransactionsAsync(
        GetTransactionsRequest request, CancellationToken ct = default);

    /*
     * Get device configuration from tenant
     */
    [Get("/api/v1/devices/configuration")]
    Task<GetDeviceConfigurationResponse> GetDeviceConfigurationAsync(CancellationToken ct = default);

    /*
     * Update device information
     */
    [Put("/api/v1/devices/data")]
    Task UpdateDeviceInfoAsync(
        [Body] UpdateDeviceInfoRequest request, CancellationToken ct = default);

    /*
     * Check if a card is authorized for deposits.
     */
    [Get("/api/v1/cards/by-uid/{cardUid}/deposit-authorization")]
    Task IsCardAuthorizedForDepositAsync(string cardUid, CancellationToken ct = default);
}
