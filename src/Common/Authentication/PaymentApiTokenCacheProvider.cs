/*
 * Lets callers clear the cached payment API bearer token through an interface instead of calling
 * the handler's static method.
 */
namespace DranoRen.Common.Authentication
{
    public interface ITokenCache
    {
        void ClearCache();
    }

    public class PaymentApiTokenCache : ITokenCache
    {
        /// <summary>
        /// Static fields of a generic class exist once per type argument, so this clears only the
        /// token of the handler closed over PaymentApiTokenProvider.
        /// </summary>
        public void ClearCache()
        {
            // Clear the cached token in the CachedBearerTokenAuthenticationHandler
            CachedBearerTokenAuthenticationHandler<DranoRen.Services.PaymentApiConnector.PaymentApiTokenProvider>.ClearCachedToken();
        }
    }
}
