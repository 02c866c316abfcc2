namespace DranoRen.Services.PaymentApiConnector.Responses
{
    public record Money
    {
        public required decimal Value { get; init; }
        /// <summary>
        /// ISO code such as "EUR"; empty until set, as in a zero placeholder amount.
        /// </summary>
        public string Currency { get; init; } = string.Empty;
    }
}
