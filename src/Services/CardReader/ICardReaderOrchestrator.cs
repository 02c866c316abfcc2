namespace DranoRen.Services.CardReader
{
    /// <summary>
    /// Exposes reading and NFC state for the UI to check before starting a read.
    /// </summary>
    public interface ICardReaderOrchestrator
    {
        /// <summary>
        /// True while a card is being read.
        /// </summary>
        bool IsReading { get; }

        /// <summary>
        /// True if NFC is supported by the device.
        /// </summary>
        bool IsNfcSupported { get; }

        /// <summary>
        /// True if NFC is enabled on the device.
        /// </summary>
        bool IsNfcEnabled { get; }
    }
}
