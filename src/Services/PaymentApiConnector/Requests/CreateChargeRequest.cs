namespace DranoRen.Services.PaymentApiConnector.Requests
{
    public record CreateChargeRequest
    {
        public required string CardUid { get; init; }
        public required decimal Amount { get; init; }
        public required string Reference { get; init; }
        public string? InternalReference { get; init; }
        /// <summary>
        /// Set when a device without the deposit permission lets an authorization card approve the
        /// charge; null otherwise.
        /// </summary>
        public string? AuthCardUid { get; init; }
    }
}
