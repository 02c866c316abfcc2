/*
 * Obtains a bearer token by sending the configured key and secret to the authenticate endpoint.
 * Before returning the token, it copies the permissions read from it into the shared
 * AppConfiguration.
 */
using DranoRen.Common.Authentication;
using DranoRen.Configuration;
using DranoRen.Services.PaymentApiConnector.Requests;

namespace DranoRen.Services.PaymentApiConnector
{
    public class PaymentApiTokenProvider : ITokenProvider
    {
        private readonly IPaymentApiClientFactory _clientFactory;
        private readonly IPaymentApiOptions _options;
        private readonly IJwtParsingService _jwtParsingService;
        private readonly AppConfiguration _appConfiguration;

        public PaymentApiTokenProvider(IPaymentApiClientFactory clientFactory, IPaymentApiOptions options, IJwtParsingService jwtParsingService, AppConfiguration appConfiguration)
        {
            _clientFactory = clientFactory;
            _options = options;
            _jwtParsingService = jwtParsingService;
            _appConfiguration = appConfiguration;
        }

        /// <summary>
        /// Each call signs in again, at the server address configured now; caching is left to the
        /// handler and token cache.
        /// </summary>
        public async Task<string> GetTokenAsync(CancellationToken cancellationToken)
        {
            // The public client is registered without the bearer-token handler, so this sign-in
            // request does not itself need a token.
            var response = await _clientFactory.CreatePublicClient().Authenticate(new AuthenticateRequest
            {
                Key = _options.ApiKey,
                Secret = _options.Secret
            },
            cancellationToken);

            // If authentication throws, these lines are skipped and the previously stored
            // permissions stay unchanged.
            var permissions = _jwtParsingService.ExtractPermissions(response.Token);
            _appConfiguration.UpdatePermissions(permissions);

            return response.Token;
        }
    }
}
