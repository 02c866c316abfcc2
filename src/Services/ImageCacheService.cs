using DranoRen.Configuration;

namespace DranoRen.Services;

/// <summary>
/// Keeps the theme's images as files in the app's cache folder, so they show at the next start
/// before anything is downloaded.
/// </summary>
public class ImageCacheService : IImageCacheService
{
    private const string CACHE_FOLDER = "images";

    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IFileSystem _fileSystem;

    public ImageCacheService(IHttpClientFactory httpClientFactory, IFileSystem fileSystem)
    {
        _httpClientFactory = httpClientFactory;
        _fileSystem = fileSystem;
    }

    public ImageSource? GetCachedImage(string imageKey)
    {
        var path = GetCachePath(imageKey);
        return File.Exists(path) ? ImageSource.FromFile(path) : null;
    }

    /// <summary>
    /// The image URL is relative to the blob store's base address.
    /// </summary>
    public async Task<ImageSource> FetchImageAsync(string imageKey, string imageUrl, CancellationToken ct = default)
    {
        var client = _httpClientFactory.CreateClient(HttpClientConstants.AzureBlob);
        var bytes = await client.GetByteArrayAsync(imageUrl, ct);

        var path = GetCachePath(imageKey);
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);

        // Written beside and then moved over the old file, so a reader never sees half an image.
        var tempPath = path + ".tmp";
        await File.WriteAllBytesAsync(tempPath, bytes, ct);
        File.Move(tempPath, path, overwrite: true);

        return ImageSource.FromFile(path);
    }

    private string GetCachePath(string imageKey)
    {
        return Path.Combine(_fileSystem.CacheDirectory, CACHE_FOLDER, imageKey + ".png");
    }
}
