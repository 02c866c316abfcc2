using CommunityToolkit.Mvvm.Messaging;
using DranoRen.Messages;

namespace DranoRen.Services.CardReader;

/// <summary>
/// Single owner of the card reader: pages ask for a read with StartCardReadingMessage and end it
/// with StopCardReadingMessage, and learn the outcome from CardReadingStateChangedMessage and
/// CardChangedMessage. One start gives at most one card.
/// </summary>
public class CardReaderOrchestrator : ICardReaderOrchestrator, IRecipient<StartCardReadingMessage>, IRecipient<StopCardReadingMessage>
{
    private readonly ICardReaderService _cardReaderService;

    /// <summary>
    /// Non-null exactly while a read runs; cancelling it ends that read.
    /// </summary>
    private CancellationTokenSource? _readingCts;

    public CardReaderOrchestrator(ICardReaderService cardReaderService)
    {
        _cardReaderService = cardReaderService;
        // The orchestrator is a singleton held by the container, so the weak registration lives
        // as long as the app.
        WeakReferenceMessenger.Default.Register<StartCardReadingMessage>(this);
        WeakReferenceMessenger.Default.Register<StopCardReadingMessage>(this);
    }

    public bool IsReading => _readingCts != null;

    public bool IsNfcSupported => _cardReaderService.IsNfcSupported;

    public bool IsNfcEnabled => _cardReaderService.IsNfcEnabled;

    public void Receive(StartCardReadingMessage message)
    {
        // A read still waiting for its card is kept; the Reading state is sent again so an
        // overlay closed meanwhile (or one in another mode) shows again.
        if (IsReading)
        {
            SendState(CardReadingStatus.Reading);
            message.Reply(true);
            return;
        }

        var cts = new CancellationTokenSource();
        _readingCts = cts;

        Task<string> readTask;
        try
        {
            readTask = _cardReaderService.StartReadingCardAsync(cts.Token);
        }
        catch (Exception ex)
        {
            // The NFC reader throws before it starts (NFC off or absent); no Reading state is
            // sent, so only the error dialog appears.
            EndRead(cts);
            SendState(CardReadingStatus.Error, ex);
            message.Reply(false);
            return;
        }

        if (readTask.IsFaulted)
        {
            EndRead(cts);
            SendState(CardReadingStatus.Error, readTask.Exception!.InnerException);
            message.Reply(false);
            return;
        }

        SendState(CardReadingStatus.Reading);
        _ = CompleteReadAsync(readTask, cts);
        message.Reply(true);
    }

    public void Receive(StopCardReadingMessage message)
    {
        var cts = _readingCts;
        if (cts == null)
        {
            message.Reply(false);
            return;
        }

        // Cleared first so the ending read does not also stop a read started after it.
        _readingCts = null;
        cts.Cancel();
        _cardReaderService.StopReadingCard();
        message.Reply(true);
    }

    private async Task CompleteReadAsync(Task<string> readTask, CancellationTokenSource cts)
    {
        try
        {
            var uid = await readTask;
            EndRead(cts);
            SendState(CardReadingStatus.Success);
            Send(new CardChangedMessage(uid));
        }
        catch (OperationCanceledException)
        {
            EndRead(cts);
            SendState(CardReadingStatus.Cancelled);
        }
        catch (Exception ex)
        {
            EndRead(cts);
            SendState(CardReadingStatus.Error, ex);
        }
        finally
        {
            cts.Dispose();
        }
    }

    private void EndRead(CancellationTokenSource cts)
    {
        if (_readingCts != cts)
        {
            return;
        }

        _readingCts = null;
        // The readers end their own read once a card is found; this resets readers (the mock)
        // that wait for a stop before they hand out the next card.
        _cardReaderService.StopReadingCard();
    }

    private static void SendState(CardReadingStatus status, Exception? error = null)
    {
        Send(new CardReadingStateChangedMessage(status, null, error));
    }

    /// <summary>
    /// Readers complete on their own threads (NFC callback, terminal polling); receivers update
    /// bound properties, so messages go out on the main thread.
    /// </summary>
    private static void Send<TMessage>(TMessage message) where TMessage : class
    {
        MainThreadInvoker.BeginInvoke(() => WeakReferenceMessenger.Default.Send(message));
    }
}
