/*
 * Result of creating a transaction: the balance before and after, the amount moved, and a number
 * string that identifies it.
 */
namespace DranoRen.Services.PaymentApiConnector.Responses
{
    public record CreateTransactionResponse
    {
        public required Money BalanceBeforeTransaction { get; init; }
        public required Money TransactionAmount { get; init; }
        public required Money BalanceAfterTransaction { get; init; }
        public required string Number { get; init; }
    }
}
