using DranoRen.Exceptions;

namespace DranoRen.Services.CardReader;

/// <summary>
/// Mock implementation of ICardReaderService for testing purposes.
/// </summary>
public class MockCardReaderService : ICardReaderService
{
    private readonly Random _random = new();
    
    /// <summary>
    /// Gets or sets whether NFC is supported on the device.
    /// </summary>
    public bool IsNfcSupported { get; set; } = true;

    /// <summary>
    /// Gets or sets whether NFC is currently enabled on the device.
    /// </summary>
    public bool IsNfcEnabled { get; set; } = true;

    /// <summary>
    /// True means the next read should produce a card; StopReadingCard sets it back so a waiting
    /// read can end.
    /// </summary>
    private bool _doReadOnNextCall = true;
    /// <inheritdoc />
    public Task ConnectAsync()
    {
        return Task.CompletedTask;
    }
    
    /// <inheritdoc />
    public void Disconnect()
    {
        
    }

    /// <inheritdoc />
    public async Task<string?> StartReadingCardAsync(CancellationToken cancellationToken)
    {
        if (!IsNfcSupported)
            throw new NfcNotSupportedException("NFC is not supported on this device");

        if (!IsNfcEnabled)
            throw new NfcNotEnabledException("NFC is not enabled on this device");
        
        // Only one read per start produces a card; later calls wait until StopReadingCard is
        // invoked.
        if (_doReadOnNextCall)
        {
            _doReadOnNextCall = false;
            // Delays 1000 to 1999 ms to imitate the time a real tap takes.
            await Task.Delay(_random.Next(1000, 2000), cancellationToken);

            if (cancellationToken.IsCancellationRequested)
                cancellationToken.ThrowIfCancellationRequested();

            // Return a random mock card UID
            return GenerateRandomCardUid();
        }

        // A read after the first one never returns a card; it ends by token cancellation or by
        // throwing once reading is stopped.
        while (!_doReadOnNextCall)
        {
            // Wait until reading is stopped
            await Task.Delay(500, cancellationToken);
        }

        throw new OperationCanceledException("Card reading was stopped before a card was read.");
    }

    /// <inheritdoc />
    public void StopReadingCard()
    {
        _doReadOnNextCall = true;
    }

    /// <summary>
    /// Always returns one of five fixed UIDs, so repeated reads can return the same card.
    /// </summary>
    private string GenerateRandomCardUid()
    {
        // Pick one of the known mock card UIDs
        string[] validCardUids = ["2F74547D988847", "1189F6E554D546", "141B2611256949", "A69CE842D2D840", "B8032FB504F746"];

        return validCardUids[_random.Next(validCardUids.Length)];
    }
}
