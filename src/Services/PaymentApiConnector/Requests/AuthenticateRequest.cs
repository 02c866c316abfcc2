namespace DranoRen.Services.PaymentApiConnector.Requests
{
    public record AuthenticateRequest
    {
        /// <summary>
        /// The device's API key and secret as configured on the device; the service answers with a
        /// token for that device.
        /// </summary>
        public required string Key { get; init; }
        public required string Secret { get; init; }
    }
}
