/*
 * Authentication response body, which holds only the returned token string.
 */
namespace DranoRen.Services.PaymentApiConnector.Responses
{
    public record AuthenticateResponse
    {
        public required string Token { get; set; }
    }
}
