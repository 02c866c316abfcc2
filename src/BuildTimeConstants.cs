/*
 * Holds the client identifier string that is fixed when the app is built.
 */
namespace DranoRen
{
    public static class BuildTimeConstants
    {
        public const string ClientId = "app.merchant-client.example";
    }
}
