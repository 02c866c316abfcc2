using System.Net;
using System.Net.Http.Headers;

namespace DranoRen.Common.Authentication;

/// <summary>
/// The cached token and its lock are static per generic instantiation, so every handler built with
/// the same provider type shares one token.
/// </summary>
public class CachedBearerTokenAuthenticationHandler<TTokenProvider> : DelegatingHandler where TTokenProvider: ITokenProvider
{
    private static readonly SemaphoreSlim _tokenSemaphore = new(1, 1);
    private readonly TTokenProvider _tokenProvider;
    private static string? _cachedToken = null;

    public CachedBearerTokenAuthenticationHandler(TTokenProvider tokenProvider)
    {
        _tokenProvider = tokenProvider;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var token = await GetTokenAsync(cancellationToken);

        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);

        var response = await base.SendAsync(request, cancellationToken);
        // Only one retry is made. A second 401 from the retry is returned to the caller as-is.
        if (response.StatusCode == HttpStatusCode.Unauthorized)
        {
            // The refused response is released before the retry is sent.
            response.Dispose();
            return await RefreshTokenAndRetryAsync(request, cancellationToken, token);
        }

        return response;
    }

    async Task<string> GetTokenAsync(CancellationToken cancellationToken)
    {
        // Fast path without the lock. A non-empty cached token is returned without checking its
        // expiry; a 401 response is what triggers a refresh.
        if (!string.IsNullOrEmpty(_cachedToken))
        {
            return _cachedToken;
        }

        await _tokenSemaphore.WaitAsync(cancellationToken);
        try
        {
            // Re-checked under the lock so concurrent callers that waited don't each fetch a new
            // token.
            if (!string.IsNullOrEmpty(_cachedToken))
            {
                return _cachedToken;
            }

            // If the provider throws, the cache stays empty and the next call tries again.
            _cachedToken = await _tokenProvider.GetTokenAsync(cancellationToken);
            return _cachedToken;
        }
        finally
        {
            _tokenSemaphore.Release();
        }
    }

    private async Task<HttpResponseMessage> RefreshTokenAndRetryAsync(HttpRequestMessage request, CancellationToken cancellationToken, string? usedTokenForLastRequest)
    {
        // Clear the cache and get a fresh token. But do so securely, e.g. another async invocation might already have refreshed the token
        if (_cachedToken == usedTokenForLastRequest)
        {
            // The cache is cleared only if it still holds the token that failed; a token another
            // request has already refreshed is kept.
            await _tokenSemaphore.WaitAsync(cancellationToken);
            try
            {
                // Check if some other thread already has refreshed the token in the meantime - if yes, avoid refreshing again
                if (_cachedToken == usedTokenForLastRequest)
                {
                    // No? Ok, let's refresh the token, by resetting the cached token
                    _cachedToken = null;
                }
            }
            finally
            {
                _tokenSemaphore.Release();
            }
        }

        // Check if some other thread already has refreshed the token in the meantime - if yes, directly use the new token (from the other thread), otherwise refresh it
        var newToken = await GetTokenAsync(cancellationToken);
        // The same request message is sent a second time with the new header.
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", newToken);
        return await base.SendAsync(request, cancellationToken);
    }

    /// <summary>
    /// Clears the cached token. This is used when the API key changes, to ensure that a new token is fetched on the next request.
    /// </summary>
    internal static void ClearCachedToken()
    {
        // Written without the lock; a fetch already in progress may store a token afterwards.
        _cachedToken = null;
    }
}
