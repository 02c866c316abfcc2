/*
 * Reads the UID of an NFC-A tag through Android reader mode and returns it as an uppercase hex
 * string from a task. StartReadingCardAsync checks the adapter, stores a TaskCompletionSource and
 * enables reader mode with this object as callback. OnTagDiscovered completes that source from the
 * tag id, and StopReadingCard disables reader mode and cancels any task still pending. Only one
 * read runs at a time, guarded by _isReading. Connect and disconnect do nothing because the
 * adapter needs no binding.
 */
using System.Text;
using Android.Content;
using Android.Nfc;
using Android.OS;
using Microsoft.Maui.ApplicationModel;
using DranoRen.Exceptions;
using DranoRen.Services.CardReader;

namespace DranoRen.Platforms.Android.Services;

public class AndroidNfcCardReaderService : Java.Lang.Object, ICardReaderService, NfcAdapter.IReaderCallback
{
    /// <summary>
    /// Resolved on first use from the activity current at that moment rather than in the
    /// constructor; the value is null on a device without NFC, which is what IsNfcSupported tests.
    /// </summary>
    private readonly Lazy<NfcAdapter?> _nfcAdapter;
    private readonly Bundle _optionsBundle;
    private TaskCompletionSource<string>? _cardDetectionTcs;
    private CancellationTokenRegistration _cancellationRegistration;
    private bool _isReading;

    public AndroidNfcCardReaderService()
    {
        _nfcAdapter = new Lazy<NfcAdapter?>(() => NfcAdapter.GetDefaultAdapter(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity));
        _optionsBundle = new Bundle();
        // The "presence" key sets the reader-mode presence check delay, here 1000 milliseconds.
        _optionsBundle.PutInt("presence", 1000);
    }

    public bool IsNfcSupported => _nfcAdapter.Value != null;

    /// <summary>
    /// False both when there is no adapter and when the adapter is switched off.
    /// </summary>
    public bool IsNfcEnabled => _nfcAdapter.Value?.IsEnabled == true;

    public Task ConnectAsync() => Task.CompletedTask;

    public void Disconnect() { }

    public Task<string> StartReadingCardAsync(CancellationToken cancellationToken)
    {
        if (_isReading)
            throw new InvalidOperationException("Card reader is already active");

        if (!IsNfcSupported)
            throw new NfcNotSupportedException("NFC is not supported on this device");

        if (!IsNfcEnabled)
            throw new NfcNotEnabledException("NFC is not enabled on this device");

        _isReading = true;
        var tcs = new TaskCompletionSource<string>();
        _cardDetectionTcs = tcs;

        // Enable reader mode
        _nfcAdapter.Value?.EnableReaderMode(
            Microsoft.Maui.ApplicationModel.Platform.CurrentActivity,
            this,
            NfcReaderFlags.NfcA | NfcReaderFlags.SkipNdefCheck,
            _optionsBundle
        );

        // Register cancellation
        _cancellationRegistration = cancellationToken.Register(() =>
        {
            // Completes the captured local tcs, which is still reachable even after
            // StopReadingCard has cleared the field.
            StopReadingCard();
            tcs.TrySetCanceled(cancellationToken);
        });

        // The task ends with the UID, with an exception from reading the tag, or as cancelled.
        return tcs.Task;
    }

    public void StopReadingCard()
    {
        if (!_isReading)
            return;

        _nfcAdapter.Value?.DisableReaderMode(Microsoft.Maui.ApplicationModel.Platform.CurrentActivity);
        // When a tag has already completed the task, this try-call has no effect.
        _cardDetectionTcs?.TrySetCanceled();
        _cardDetectionTcs = null;
        _isReading = false;
        _cancellationRegistration.Dispose();
    }

    public void OnTagDiscovered(Tag? tag)
    {
        // A null stored task means the read was already stopped or completed, so a late tag
        // callback is ignored. Read once, as a stop on another thread may clear the field.
        var cardDetectionTcs = _cardDetectionTcs;
        if (tag == null || cardDetectionTcs == null)
            return;

        try
        {
            var uid = GetTagUid(tag);
            cardDetectionTcs.TrySetResult(uid);
        }
        catch (Exception ex)
        {
            cardDetectionTcs.TrySetException(ex);
        }
        finally
        {
            // Runs on success and on failure, so reader mode is turned off after exactly one tag.
            StopReadingCard();
        }
    }

    private string GetTagUid(Tag tag)
    {
        var id = tag.GetId();
        if (id == null || id.Length == 0)
            throw new InvalidOperationException("Could not read card UID");

        var builder = new StringBuilder();
        foreach (var b in id)
        {
            // Two hex digits per byte, for example bytes 0x04, 0xA1 give "04A1".
            builder.Append(b.ToString("X2"));
        }

        return builder.ToString();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Stopping also disposes the registration, so the extra dispose that follows only
            // matters when no read was active.
            StopReadingCard();
            _cancellationRegistration.Dispose();
        }
        base.Dispose(disposing);
    }
}
