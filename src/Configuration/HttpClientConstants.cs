namespace DranoRen.Configuration
{
    /// <summary>
    /// Constants for HttpClient names to ensure consistent usage across the app.
    /// </summary>
    public static class HttpClientConstants
    {
        /// <summary>
        /// HttpClient configured for Azure Blob Storage access.
        /// </summary>
        public const string AzureBlob = "AzureBlob";
    }
}
