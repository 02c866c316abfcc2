namespace DranoRen.Services.PaymentApiConnector.Responses
{
    public record GetTransactionsResponse
    {
        public TransactionType Type { get; init; }
        /// <summary>
        /// The number under which the receipt of this transaction is fetched.
        /// </summary>
        public required string Number { get; init; }
        public DateTime Timestamp { get; init; }
        public TransactionState TransactionState { get; init; }
        public decimal Amount { get; init; }
        public required string Currency { get; init; }
    }
}
