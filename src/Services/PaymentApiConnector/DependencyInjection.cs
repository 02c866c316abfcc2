using Microsoft.Extensions.DependencyInjection;
using DranoRen.Common.Authentication;
using DranoRen.Configuration;
using DranoRen.Exceptions;
using Refit;

namespace DranoRen.Services.PaymentApiConnector
{
    public static class DependencyInjection
    {
        // Represents the default timeout duration in seconds for HTTP requests.
        private static readonly int DEFAULT_TIMEOUT_SECONDS = 10;

        /// <summary>
        /// Adds and configures the Payment API client services to the specified <see cref="IServiceCollection"/>.
        /// </summary>
        /// <remarks>This method registers services for both public and authenticated Payment API clients,
        /// enabling dependency injection for API access. It also configures HTTP client behavior, including
        /// the base address and a timeout.</remarks>
        /// <param name="services">The service collection to which the Payment API client services will be added. Cannot be null.</param>
        /// <returns>The same <see cref="IServiceCollection"/> instance so that additional calls can be chained.</returns>
        public static IServiceCollection AddPaymentApiClient(this IServiceCollection services)
        {
            // Options resolve to the same AppConfiguration singleton, so the base address and
            // credentials come from whatever that object holds when each client is built.
            services.AddSingleton<IPaymentApiOptions>(sp => sp.GetRequiredService<AppConfiguration>());
            services.AddSingleton<IPaymentApiClientFactory, PaymentApiClientFactory>();

            // The unauthenticated client has no bearer handler; the token provider uses it to sign
            // in, so adding the handler here would make sign-in need a token first.
            services.AddRefitClient<IPaymentApiUnauthenticatedClient>()
                .ConfigureHttpClient(ConfigureHttpClient);

            services.AddSingleton<PaymentApiTokenProvider>();
            // Transient because the HTTP client factory builds a fresh handler chain per pipeline
            // and a handler instance cannot be reused across chains.
            services.AddTransient<CachedBearerTokenAuthenticationHandler<PaymentApiTokenProvider>>();
            services.AddSingleton<ITokenCache, PaymentApiTokenCache>();

            services.AddRefitClient<IPaymentApiAuthenticatedClient>()
                .ConfigureHttpClient(ConfigureHttpClient)
                .AddHttpMessageHandler<CachedBearerTokenAuthenticationHandler<PaymentApiTokenProvider>>();

            return services;
        }

        /// <summary>
        /// Runs when a client is created, not at registration, so a missing URI surfaces on first
        /// resolve rather than at startup.
        /// </summary>
        private static void ConfigureHttpClient(IServiceProvider serviceProvider, HttpClient client)
        {
            var options = serviceProvider.GetRequiredService<IPaymentApiOptions>();

            // Both empty and null count as unset; a non-empty but malformed value still reaches
            // the Uri constructor and throws there.
            if (string.IsNullOrEmpty(options.Uri))
            {
                throw new AppConfigurationNotSetException("Payment API URI is not configured.");
            }

            client.BaseAddress = new Uri(options.Uri);
            // Applies to every request on both clients, including the sign-in call made while
            // refreshing a token.
            client.Timeout = TimeSpan.FromSeconds(DEFAULT_TIMEOUT_SECONDS);
        }
    }
}
