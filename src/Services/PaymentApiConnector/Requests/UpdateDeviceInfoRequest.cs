namespace DranoRen.Services.PaymentApiConnector.Requests
{
    public record UpdateDeviceInfoRequest
    {
        /// <summary>
        /// The values of IDeviceInfoService, so the service can tell which hardware and app
        /// version each device runs.
        /// </summary>
        public required string DeviceId { get; init; }
        public required string Manufacturer { get; init; }
        public required string SystemVersion { get; init; }
        public required string AppVersion { get; init; }
    }
}
