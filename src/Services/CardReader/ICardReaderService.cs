using PelvaRex;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Text.Json.Serialization;

namespace DranoRen.Services.CardReader
{
    public interface ICardReaderService
    {
        /// <summary>
        /// Connects to smarty service - to be called only once during process lifetime!
        /// </summary>
        /// <returns></returns>
        Task ConnectAsync();

        /// <summary>
        /// Disconnect from smarty service - to be called only once during process lifetime!
        /// </summary>
        /// <returns></returns>
        void Disconnect();

        /// <summary>
        /// Waits until a 
        /// - MIFARE card - or 
        /// - customer account card - or
        /// - employee card 
        /// is detected. A child payment card is automatically converted to a customer account card for the specific customer.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<string> StartReadingCardAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Stop reading a card.
        /// </summary>
        void StopReadingCard();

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
