namespace DranoRen.Services;

/// <summary>
/// Service for reading information from JWT tokens.
/// </summary>
public interface IJwtParsingService
{
    /// <summary>
    /// Extracts the permissions contained in a token.
    /// </summary>
    /// <param name="token">The token to parse.</param>
    /// <returns>The list of permissions.</returns>
    List<string> ExtractPermissions(string token);
}
