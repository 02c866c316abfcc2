using System.IdentityModel.Tokens.Jwt;

namespace DranoRen.Services;

/// <summary>
/// Reads the permissions the server granted out of its token. The token is not validated here:
/// it came straight from the server over the configured connection, and the server checks it on
/// every request anyway.
/// </summary>
public class JwtParsingService : IJwtParsingService
{
    private const string PERMISSIONS_CLAIM = "permissions";

    public List<string> ExtractPermissions(string token)
    {
        var jwt = new JwtSecurityTokenHandler().ReadJwtToken(token);

        // A JSON array claim is split by the handler into one claim per entry.
        return jwt.Claims
            .Where(claim => claim.Type == PERMISSIONS_CLAIM)
            .Select(claim => claim.Value)
            .ToList();
    }
}
