namespace DranoRen.Services.PaymentApiConnector.Responses
{
    public record GetDeviceConfigurationResponse
    {
        /// <summary>
        /// When true, every charge and payment from this device needs a reference.
        /// </summary>
        public bool ActivateReference { get; init; }
        /// <summary>
        /// Null when the service assigns no client; the app then keeps the client id it has.
        /// </summary>
        public string? ClientId { get; init; }
        public bool IsBlocked { get; init; }
    }
}
