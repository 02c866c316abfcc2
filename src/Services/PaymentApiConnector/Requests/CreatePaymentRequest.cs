/*
 * Body of a card payment built by CardService.PayCardAsync; unlike a charge, it carries no
 * authorization card.
 */
namespace DranoRen.Services.PaymentApiConnector.Requests
{
    public record CreatePaymentRequest
    {
        public required string CardUid { get; init; }
        public required decimal Amount { get; init; }
        public required string Reference { get; init; }
        public string? InternalReference { get; init; }
    }
}
