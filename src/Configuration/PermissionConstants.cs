namespace DranoRen.Configuration
{
    /// <summary>
    /// Constants for permission names used throughout the application.
    /// </summary>
    public static class PermissionConstants
    {
        /// <summary>
        /// Permission for processing payments.
        /// </summary>
        public const string PAYMENT = "payment";

        /// <summary>
        /// Permission for processing deposits.
        /// </summary>
        public const string DEPOSIT = "deposit";
    }
}
