namespace DranoRen.Services;

/// <summary>
/// Service for caching and managing downloaded images.
/// </summary>
public interface IImageCacheService
{
    /// <summary>
    /// Gets a cached image by key, or returns null if not cached.
    /// </summary>
    /// <param name="imageKey">The key to identify the image (e.g., "app_bar", "nfc_card", "splash").</param>
    /// <returns>The cached image source, or null if not available.</returns>
    ImageSource? GetCachedImage(string imageKey);

    /// <summary>
    /// Fetches and caches an image from a URL.
    /// </summary>
    /// <param name="imageKey">The key to identify the image.</param>
    /// <param name="imageUrl">The URL to download the image from.</param>
    /// <param name="ct">Cancellation token.</param>
    /// <returns>The cached image source.</returns>
    Task<ImageSource> FetchImageAsync(string imageKey, string imageUrl, CancellationToken ct = default);
}
