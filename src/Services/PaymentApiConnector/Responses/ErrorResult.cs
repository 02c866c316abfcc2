/*
 * Holds one error: a required code and message, plus an optional Property.
 */
namespace DranoRen.Services.PaymentApiConnector.Responses
{
    public class ErrorResult
    {
        public string? Property { get; init; }
        public required int ErrorCode { get; init; }
        public required string ErrorMessage { get; init; }
    }
}
