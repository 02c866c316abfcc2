/*
 * Contract for any source that supplies a bearer token asynchronously.
 */
namespace DranoRen.Common.Authentication
{
    public interface ITokenProvider
    {
        Task<string> GetTokenAsync(CancellationToken cancellationToken);
    }
}
