/*
 * Creates both payment API clients: a public one for token requests and ping, and an authenticated
 * one.
 */
using DranoRen.Common.Authentication;
using Refit;

namespace DranoRen.Services.PaymentApiConnector
{
    public interface IPaymentApiClientFactory
    {
        IPaymentApiUnauthenticatedClient CreatePublicClient();
        IPaymentApiAuthenticatedClient CreateClient();
    }
}
