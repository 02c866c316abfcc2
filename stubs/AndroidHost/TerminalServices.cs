// Stand-in for the MIDARIA terminal's own services (the payment engine's card-reader service and
// the direct print service): installed on the midaria profile and spoken to through Messenger as
// the terminal's firmware answers the app's MidariaCardReaderService and MidariaPrintService.
using Android.OS;
using Google.Protobuf;
using PelvaRex;
using StandInDevice = Android.StandIn.Device;

namespace AndroidHost;

sealed class TerminalServices
{
    const string EXTRA_RETURN_CHANNEL = "eu.midaria.de.android.cardreader.extra.RESULT_RECEIVER";
    const string EXTRA_REQUEST = "eu.midaria.de.android.cardreader.extra.REQUEST";
    const string EXTRA_RESPONSE = "eu.midaria.de.android.cardreader.extra.RESPONSE";

    // A card held to the reader stays in its field this long, so a read sent between two polls sees it.
    static readonly TimeSpan CardInField = TimeSpan.FromSeconds(3);

    readonly string _dataDir;
    readonly Action<string> _notice;
    readonly object _field = new();
    string? _cardUid;
    DateTime _cardUntil;
    int _waitingReads;

    public TerminalServices(string dataDir, Action<string> notice)
    {
        _dataDir = dataDir;
        _notice = notice;
        StandInDevice.InstallService("eu.midaria.payment.engine", "eu.midaria.payment.engine.CardReaderService",
            "eu.midaria.de.android.cardreader.BIND", () => Serve("MidariaCardReader", OnCardReaderRequest));
        StandInDevice.InstallService("de.midaria.payment.printservice", "de.midaria.payment.printservice.DirectPrintService",
            null, () => Serve("MidariaDirectPrint", OnPrintRequest));
    }

    /// <summary>Holds a card to the terminal's reader; false when no read is waiting for one.</summary>
    public bool HoldCard(string uidHex)
    {
        lock (_field)
        {
            _cardUid = uidHex;
            _cardUntil = DateTime.UtcNow + CardInField;
            Monitor.PulseAll(_field);
            return _waitingReads > 0;
        }
    }

    // Each service answers on its own looper thread, as a bound service in another process would.
    static IBinder Serve(string name, Action<Message> handle)
    {
        var thread = new HandlerThread(name, 0);
        thread.Start();
        return new Messenger(new Handler(thread.Looper!, new Callback(handle))).Binder;
    }

    void OnCardReaderRequest(Message message)
    {
        var request = ReqPinPad.Parser.ParseFrom(message.Data.GetByteArray(EXTRA_REQUEST));
        var response = request.PinpadRequestListCase switch
        {
            ReqPinPad.PinpadRequestListOneofCase.ReadData => ReadCard(TimeSpan.FromSeconds(request.ReadData.Timeout)),
            ReqPinPad.PinpadRequestListOneofCase.PowerOff => new ResPinPad { ResultCode = EPinPadResultCode.CommandOk },
            _ => new ResPinPad { ResultCode = EPinPadResultCode.UnknownCommand },
        };

        var reply = Message.Obtain();
        reply.Data.PutByteArray(EXTRA_RESPONSE, response.ToByteArray());
        new Messenger(message.Data.GetBinder(EXTRA_RETURN_CHANNEL)!).Send(reply);
    }

    /// <summary>Waits up to the timeout for a card in the field and takes its UID, else AbortTimeout.</summary>
    ResPinPad ReadCard(TimeSpan timeout)
    {
        var until = DateTime.UtcNow + timeout;
        lock (_field)
        {
            _waitingReads++;
            try
            {
                while (_cardUid == null || DateTime.UtcNow > _cardUntil)
                {
                    var left = until - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero)
                        return new ResPinPad { ResultCode = EPinPadResultCode.AbortTimeout };
                    Monitor.Wait(_field, left);
                }
                var uid = _cardUid;
                _cardUid = null;
                return new ResPinPad
                {
                    ResultCode = EPinPadResultCode.CommandOk,
                    ReadData = new ResCrdReadData
                    {
                        CrdType = ECardTypes.TypMifareCrd,
                        CrdData = new CrdData { MifareUid = uid },
                    },
                };
            }
            finally
            {
                _waitingReads--;
            }
        }
    }

    void OnPrintRequest(Message message)
    {
        var pdf = message.Data.GetByteArray("pdfData");
        if (pdf == null)
            return;
        Directory.CreateDirectory(_dataDir);
        var path = Path.Combine(_dataDir, $"midaria-print-{DateTime.Now:yyyyMMdd-HHmmss-fff}.pdf");
        File.WriteAllBytes(path, pdf);
        _notice($"Gedruckt: {path}");
        message.ReplyTo?.Send(Message.Obtain(null, 1, 0, 0));
    }

    sealed class Callback(Action<Message> handle) : Java.Lang.Object, Handler.ICallback
    {
        public bool HandleMessage(Message msg)
        {
            handle(msg);
            return true;
        }
    }
}
