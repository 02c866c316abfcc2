/*
 * Reads a contactless card UID by binding to an external Android card reader service and
 * exchanging serialized protobuf requests and replies through Messenger objects. ConnectAsync
 * binds the service and waits for OnServiceConnected to set _messenger. StartReadingCardAsync then
 * starts a background loop that keeps sending read-data requests and completes a
 * TaskCompletionSource with the first non-empty UID. Each request goes through
 * SendToCardReaderService, which under a lock clears the shared reply, sends the message carrying
 * a reply Binder, and blocks until HandleMessage, running on a dedicated handler thread, stores
 * the parsed reply and signals an event. Connection state lives in _messenger and _isBound, read
 * state in _isReading and _cardReadTcs.
 */
using System.IO;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using PelvaRex;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using DranoRen.Exceptions;
using DranoRen.Services.CardReader;
using Android.App;

namespace DranoRen.Platforms.Android.Services;

/// <summary>
/// MIDARIA/PAX card reader service using AIDL ServiceConnection and MIDARIA Protocol Buffers
/// </summary>
public class MidariaCardReaderService : Java.Lang.Object, ICardReaderService, IServiceConnection, Handler.ICallback
{
    // MIDARIA Service Constants
    private const string EXTRA_RETURN_CHANNEL = "eu.midaria.de.android.cardreader.extra.RESULT_RECEIVER";
    private const string EXTRA_REQUEST = "eu.midaria.de.android.cardreader.extra.REQUEST";
    private const string EXTRA_RESPONSE = "eu.midaria.de.android.cardreader.extra.RESPONSE";
    private const string EXTRA_FINAL_TRX_MSG_FLAG = "eu.midaria.de.android.cardreader.extra.FINAL_TRX_MSG_FLAG";
    private const string SERVICE_PACKAGE = "eu.midaria.payment.engine";
    private const string SERVICE_ACTION = "eu.midaria.de.android.cardreader.BIND";
    /// <summary>
    /// Upper bound on how long one request waits for its reply, well above the one-second read
    /// timeout sent with each poll.
    /// </summary>
    private const int WAIT_FOR_RESPONSE_MS = 5000;
    /// <summary>
    /// Serves both as the timer in ConnectAsync and as the total span of the checks in
    /// WaitForConnectionAsync.
    /// </summary>
    private const int SERVICE_CONNECTION_TIMEOUT_MS = 2000;

    private readonly ILogger<MidariaCardReaderService> _logger;
    /// <summary>
    /// Lets only one request await a reply at a time, since all replies share one response field
    /// and one event.
    /// </summary>
    private readonly object _lock = new();
    /// <summary>
    /// Reset before each send and set by HandleMessage when any reply message arrives.
    /// </summary>
    private readonly System.Threading.ManualResetEvent _responseArrived = new(false);
    /// <summary>
    /// Lets only one ConnectAsync bind at a time.
    /// </summary>
    private readonly System.Threading.SemaphoreSlim _connectionSemaphore = new(1, 1);

    private HandlerThread? _returnChannelThread;
    private Messenger? _returnChannel;
    private Messenger? _messenger;
    /// <summary>True from a successful BindService until Disconnect unbinds, connected or not.</summary>
    private bool _isBound;
    /// <summary>
    /// Last parsed reply; written on the handler thread and read by the sender once the event is
    /// set.
    /// </summary>
    private ResPinPad? _cardReaderResponse;
    private CancellationTokenRegistration _cancellationRegistration;
    private TaskCompletionSource<string>? _cardReadTcs;
    private bool _isReading;

    public bool IsNfcSupported => IsMidariaServiceAvailable();

    /// <summary>
    /// Here "enabled" means connected: true once OnServiceConnected has stored a messenger.
    /// </summary>
    public bool IsNfcEnabled => _messenger != null;

    public MidariaCardReaderService(ILogger<MidariaCardReaderService> logger)
    {
        _logger = logger;

        // Initialize return channel for responses from MIDARIA service
        _returnChannelThread = new HandlerThread("MidariaReturnChannel", 10);
        _returnChannelThread.Start();
        // Replies are handled on this thread's own looper, separate from the polling thread that
        // blocks waiting for them.
        _returnChannel = new Messenger(new Handler(_returnChannelThread.Looper, this));
    }

    /// <summary>
    /// Check if MIDARIA card reader service is available on this device
    /// </summary>
    public bool IsMidariaServiceAvailable()
    {
        try
        {
            var intent = GetCardReaderIntent();
            // Asks the package manager whether the intent resolves to a service; any exception
            // counts as unavailable.
            var resolveInfo = global::Android.App.Application.Context.PackageManager?
                .ResolveService(intent, PackageInfoFlags.MatchDefaultOnly);
            return resolveInfo != null;
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Error checking MIDARIA service availability");
            return false;
        }
    }

    /// <summary>
    /// Connect to the MIDARIA card reader service via AIDL
    /// </summary>
    public async Task ConnectAsync()
    {
        // Fast path without the semaphore. The check is repeated after acquiring it because
        // another caller may have connected in the meantime.
        if (_messenger != null)
            return;

        await _connectionSemaphore.WaitAsync();
        try
        {
            if (_messenger != null)
                return;

            _logger.LogInformation("Connecting to MIDARIA card reader service...");

            // A true result only means the bind request was accepted; the connection itself
            // arrives later through OnServiceConnected.
            var bound = global::Android.App.Application.Context.BindService(
                GetCardReaderIntent(),
                this,
                Bind.AutoCreate);

            if (!bound)
            {
                throw new InvalidOperationException("Failed to bind to MIDARIA card reader service");
            }
            // Set before waiting so that Disconnect can still unbind when the connection then
            // times out.
            _isBound = true;

            // Wait for service connection
            var timeoutTask = Task.Delay(SERVICE_CONNECTION_TIMEOUT_MS);
            var connectionTask = WaitForConnectionAsync();

            // Only the timer counts as failure here. If the wait task finishes first with false,
            // the method returns without a messenger, and StartReadingCardAsync catches that
            // through IsNfcEnabled.
            if (await Task.WhenAny(connectionTask, timeoutTask) == timeoutTask)
            {
                throw new TimeoutException("MIDARIA card reader service connection timeout");
            }

            _logger.LogInformation("Successfully connected to MIDARIA card reader service");
        }
        finally
        {
            _connectionSemaphore.Release();
        }
    }

    /// <summary>
    /// Disconnect from the MIDARIA card reader service
    /// </summary>
    public void Disconnect()
    {
        if (!_isBound)
            return;

        try
        {
            _logger.LogInformation("Disconnecting from MIDARIA card reader service");
            // Unbinding does not call OnServiceDisconnected, so the messenger is released here.
            global::Android.App.Application.Context.UnbindService(this);
            _messenger?.Dispose();
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error disconnecting from MIDARIA service");
        }
        finally
        {
            // Both fields are cleared even when unbinding throws, so a later ConnectAsync binds
            // again.
            _messenger = null;
            _isBound = false;
        }
    }

    /// <summary>
    /// Wait for the service connection to be established
    /// </summary>
    private Task WaitForConnectionAsync()
    {
        var tcs = new TaskCompletionSource<bool>();
        var checkInterval = 50; // ms
        // 2000 / 50 gives 40 checks, about two seconds in all.
        var maxAttempts = SERVICE_CONNECTION_TIMEOUT_MS / checkInterval;

        // Polls on a pool thread because OnServiceConnected only sets a field and gives no signal
        // to wait on.
        Task.Run(async () =>
        {
            for (int i = 0; i < maxAttempts; i++)
            {
                if (_messenger != null)
                {
                    tcs.SetResult(true);
                    return;
                }
                await Task.Delay(checkInterval);
            }

            tcs.SetResult(false);
        });

        return tcs.Task;
    }

    /// <summary>
    /// Start reading cards from the MIDARIA card reader
    /// Continuously polls for card presence
    /// </summary>
    public async Task<string> StartReadingCardAsync(CancellationToken cancellationToken)
    {
        if (_isReading)
            throw new InvalidOperationException("Card reader is already active");

        if (!IsNfcSupported)
            throw new NfcNotSupportedException("MIDARIA card reader hardware is not available");

        // Does nothing when already connected; otherwise it may throw on a bind failure or a
        // timeout.
        await ConnectAsync();

        if (!IsNfcEnabled)
            throw new NfcNotEnabledException("MIDARIA card reader service is not connected");

        // Set before the task source exists, so an early StopReadingCard sees an active read.
        _isReading = true;
        // Kept locally: an already cancelled token stops the read at once and clears the field.
        var cardReadTcs = _cardReadTcs = new TaskCompletionSource<string>();

        // Register cancellation
        _cancellationRegistration = cancellationToken.Register(() =>
        {
            StopReadingCard();
            _cardReadTcs?.TrySetCanceled(cancellationToken);
        });

        // Start polling for card in background
        _ = Task.Run(() => PollForCard(cancellationToken), cancellationToken);

        // The awaited result is the UID, a cancellation, or an exception raised inside the polling
        // loop.
        return await cardReadTcs.Task;
    }

    /// <summary>
    /// Stop reading cards
    /// </summary>
    public void StopReadingCard()
    {
        if (!_isReading)
            return;

        // Cancels a read that is still pending; a completed read is left unchanged.
        _cardReadTcs?.TrySetCanceled();
        _cardReadTcs = null;
        _cancellationRegistration.Dispose();
        _isReading = false;
    }

    /// <summary>
    /// Poll for card presence using MIDARIA ReqCrdReadData protocol
    /// </summary>
    private void PollForCard(CancellationToken ct)
    {
        try
        {
            _logger.LogDebug("Starting card polling...");

            // The loop ends either on token cancellation or when StopReadingCard clears
            // _isReading, which has already cancelled the task.
            while (!ct.IsCancellationRequested && _isReading)
            {
                if (_messenger == null)
                {
                    _logger.LogDebug("MIDARIA service not connected, waiting for reconnect...");
                    // Waits in place while the service is disconnected, until a new
                    // OnServiceConnected stores a messenger.
                    Thread.Sleep(500);
                    continue;
                }

                // Create MIDARIA read request with all card types, 1 second timeout
                var readRequest = new ReqPinPad
                {
                    ReadData = new ReqCrdReadData
                    {
                        CrdTypes = (int)ECardTypes.TypAllCrd, // All card types
                        Timeout = 1 // 1 second polling interval
                    }
                };

                // Blocks up to five seconds; null means a timeout or a send failure.
                var response = SendToCardReaderService(readRequest);

                if (response != null && response.ResultCode == EPinPadResultCode.CommandOk)
                {
                    // Successfully read card data
                    if (response.ReadData?.CrdData != null)
                    {
                        // Extract UID from Mifare card data
                        var uid = response.ReadData.CrdData.MifareUid;
                        
                        // A CommandOk reply with an empty UID is treated like no card, and the
                        // loop polls again.
                        if (!string.IsNullOrEmpty(uid))
                        {
                            _logger.LogInformation("Card detected with UID: {Uid}", uid);

                            // Power off the card reader after successful read
                            var powerOffRequest = new ReqPinPad
                            {
                                PowerOff = new ReqCrdIccPowerOff
                                {
                                    CrdType = ECardTypes.TypMifareCrd
                                }
                            };

                            // The reply is ignored; CreateMessage marks this request as the final
                            // message.
                            SendToCardReaderService(powerOffRequest);

                            // Complete the promise with the UID
                            _cancellationRegistration.Dispose();
                            // Completes the task directly rather than through StopReadingCard,
                            // which would cancel it instead.
                            _cardReadTcs?.TrySetResult(uid);
                            _isReading = false;
                            return;
                        }
                    }
                }

                // Card read error - could be no card present or hardware error
                if (response == null || response.ResultCode != EPinPadResultCode.CommandOk)
                {
                    // AbortTimeout replies are left unlogged. Any other code, and a missing reply
                    // logged as null, gives a warning before the loop retries.
                    if (response?.ResultCode != EPinPadResultCode.AbortTimeout)
                    {
                        // Only log non-timeout errors
                        _logger.LogWarning("Card read error: {ResultCode}", response?.ResultCode);
                    }
                }
            }

            _logger.LogDebug("Card polling cancelled");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error during card polling");
            _cancellationRegistration.Dispose();
            // Any unexpected exception ends the read by failing the task.
            _cardReadTcs?.TrySetException(ex);
            _isReading = false;
        }
    }

    /// <summary>
    /// Send command to card reader service with response waiting
    /// </summary>
    private ResPinPad? SendToCardReaderService(ReqPinPad reqPinPad)
    {
        lock (_lock)
        {
            try
            {
                if (_messenger == null)
                {
                    throw new InvalidOperationException("MIDARIA service not connected");
                }

                // Cleared and reset before sending so that a stale or late reply from an earlier
                // request cannot be returned.
                _cardReaderResponse = null;
                _responseArrived.Reset();

                // The reply Binder travels inside the message so that the service answers on
                // _returnChannel and so reaches HandleMessage.
                var message = CreateMessage(reqPinPad, _returnChannel!.Binder);
                _messenger.Send(message);

                // Wait for response with timeout
                if (!_responseArrived.WaitOne(WAIT_FOR_RESPONSE_MS))
                {
                    _logger.LogWarning("MIDARIA service response timeout for {RequestType}", reqPinPad.PinpadRequestListCase);
                    // A reply arriving after this timeout still sets the field and event, but the
                    // next call resets both before sending.
                    return null;
                }

                // May still be null when the reply carried no parsable response bytes, since
                // HandleMessage signals regardless.
                return _cardReaderResponse;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error sending to MIDARIA card reader service: {RequestType}", reqPinPad.PinpadRequestListCase);
                return null;
            }
        }
    }

    /// <summary>
    /// Create protobuf message for MIDARIA service
    /// Serialize request and attach return channel Binder
    /// </summary>
    private global::Android.OS.Message CreateMessage(ReqPinPad reqPinPad, IBinder binder)
    {
        var message = global::Android.OS.Message.Obtain();
        var bundle = new Bundle();

        // Attach return channel so MIDARIA service can send response back
        bundle.PutBinder(EXTRA_RETURN_CHANNEL, binder);

        // Mark if this is the last message for final cleanup
        bundle.PutBoolean(EXTRA_FINAL_TRX_MSG_FLAG, reqPinPad.PinpadRequestListCase == ReqPinPad.PinpadRequestListOneofCase.PowerOff);

        // Serialize protobuf request
        using var stream = new MemoryStream();
        // The stream is flushed before ToArray reads the buffer and is disposed at the end of the
        // block.
        using (var output = new CodedOutputStream(stream))
        {
            reqPinPad.WriteTo(output);
            output.Flush();
        }

        bundle.PutByteArray(EXTRA_REQUEST, stream.ToArray());
        message.Data = bundle;

        return message;
    }

    /// <summary>
    /// Get the Intent for MIDARIA card reader service
    /// </summary>
    private Intent GetCardReaderIntent()
    {
        var intent = new Intent(SERVICE_ACTION);
        // An explicit package is needed because Android rejects implicit intents for binding
        // services.
        intent.SetPackage(SERVICE_PACKAGE);
        return intent;
    }

    // ============================================================================
    // Handler.ICallback Implementation (receives responses from MIDARIA service)
    // ============================================================================

    public bool HandleMessage(global::Android.OS.Message responseMessage)
    {
        try
        {
            // Even on this early return, the finally block signals the waiting sender, which then
            // sees a null response.
            if (responseMessage?.Data == null)
                return false;

            var responseBytes = responseMessage.Data.GetByteArray(EXTRA_RESPONSE);
            if (responseBytes != null)
            {
                // On a parse failure the field stays null, because SendToCardReaderService cleared
                // it before sending.
                _cardReaderResponse = ResPinPad.Parser.ParseFrom(responseBytes);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error handling MIDARIA service response message");
        }
        finally
        {
            // Always signals, so that a sender never waits the full timeout once any reply message
            // has arrived.
            _responseArrived.Set();
        }

        return true;
    }

    // ============================================================================
    // IServiceConnection Implementation
    // ============================================================================

    public void OnServiceConnected(ComponentName? name, IBinder? service)
    {
        _logger.LogInformation("MIDARIA card reader service connected: {PackageName}", name?.PackageName);

        _messenger?.Dispose();
        // Replaces any messenger from an earlier connection, for example after the service
        // restarts.
        _messenger = service != null ? new Messenger(service) : null;
    }

    public void OnServiceDisconnected(ComponentName? name)
    {
        _logger.LogWarning("MIDARIA card reader service disconnected: {PackageName}", name?.PackageName);

        _messenger?.Dispose();
        // The polling loop keeps waiting and resumes once the service reconnects.
        _messenger = null;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            try
            {
                // Stops the read before unbinding, so the pending task is cancelled while the
                // connection still exists.
                StopReadingCard();
                Disconnect();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error disposing managed resources");
            }

            try
            {
                _returnChannel?.Dispose();
                _returnChannel = null;

                // Quit stops the looper so the handler thread can end before it is disposed.
                _returnChannelThread?.Quit();
                _returnChannelThread?.Dispose();
                _returnChannelThread = null;

                _responseArrived?.Dispose();
                _connectionSemaphore?.Dispose();
                _cancellationRegistration.Dispose();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error during Dispose");
            }
        }

        base.Dispose(disposing);
    }
}
