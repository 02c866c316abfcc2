/*
 * Hands out the public and authenticated Payment API clients by resolving them from the static
 * App.ServiceProvider on every call.
 */
using Microsoft.Extensions.DependencyInjection;
using Refit;

namespace DranoRen.Services.PaymentApiConnector
{
    public class PaymentApiClientFactory : IPaymentApiClientFactory
    {
        public IPaymentApiUnauthenticatedClient CreatePublicClient()
        {
            return App.ServiceProvider.GetRequiredService<IPaymentApiUnauthenticatedClient>();
        }

        /// <summary>
        /// This client is registered with the cached bearer-token handler, so its requests carry a
        /// token.
        /// </summary>
        public IPaymentApiAuthenticatedClient CreateClient()
        {
            return App.ServiceProvider.GetRequiredService<IPaymentApiAuthenticatedClient>();
        }
    }
}
