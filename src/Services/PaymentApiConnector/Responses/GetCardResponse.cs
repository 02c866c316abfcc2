/*
 * Card lookup result: the account, card UID and card number, whether payments and charges are
 * allowed, the current balance, and the account constraints held in Edition.
 */
namespace DranoRen.Services.PaymentApiConnector.Responses
{
    public record GetCardResponse
    {
        public required string AccountNumber { get; init; }
        public required string CardUid { get; init; }
        public required string CardNumber { get; init; }
        public required bool PaymentAllowed { get; init; }
        public required bool ChargeAllowed { get; init; }
        public required AccountConstraintsDto Edition { get; init; }
        public required Money CurrentBalance { get; init; }
    }
}
