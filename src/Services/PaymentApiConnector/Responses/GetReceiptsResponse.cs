namespace DranoRen.Services.PaymentApiConnector.Responses
{
    public record GetReceiptsResponse
    {
        /// <summary>
        /// The receipt as printable plain text, one line per receipt line.
        /// </summary>
        public required string Receipt { get; init; }
    }
}
