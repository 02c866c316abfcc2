using DranoRen.Common.Authentication;
using DranoRen.Configuration;
using DranoRen.Services.PaymentApiConnector.Requests;

namespace DranoRen.Services.PaymentApiConnector
{
    public class PaymentApiTokenProvider : ITokenProvider
    {
        private readonly IPaymentApiUnauthenticatedClient _authApi;
        private readonly IPaymentApiOptions _options;
        private readonly IJwtParsingService _jwtParsingService;
        private readonly AppConfiguration _appConfiguration;

        public PaymentApiTokenProvider(IPaymentApiUnauthenticatedClient authApi, IPaymentApiOptions options, IJwtParsingService jwtParsingService, AppConfiguration appConfiguration)
        {
            _authApi = authApi;
            _options = options;
            _jwtParsingService = jwtParsingService;
            _appConfiguration = appConfiguration;
        }

        /// <summary>
        /// Each call signs in again; caching is left to the handler and token cache.
        /// </summary>
        public async Task<string> GetTokenAsync(CancellationToken cancellationToken)
        {
            var response = await _authApi.Authenticate(new AuthenticateRequest
            {
                Key = _options.ApiKey,
                Secret = _options.Secret
            },
            cancellationToken);

            // Permissions are stored before the token is returned, so anything reading them after
            // a request sees the set matching the current token.
            var permissions = _jwtParsingService.ExtractPermissions(response.Token);
            _appConfiguration.UpdatePermissions(permissions);

            return response.Token;
        }
    }
}
