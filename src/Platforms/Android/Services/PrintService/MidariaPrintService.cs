/*
 * Sends receipts as PDF bytes to an external Android print service through a bound Messenger. The
 * constructor starts a HandlerThread for replies and binds to the component named by
 * SERVICE_PACKAGE and SERVICE_CLASS. OnServiceConnected later stores the service's Messenger, and
 * IsConnected stays false until that callback arrives. PrintAsync lays out the text as a column of
 * TextViews, draws it scaled onto a one-page PDF and sends the bytes in a message bundle. Dispose
 * unbinds first, then releases the reply Messenger and stops its thread.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Print;
using Android.Print.Pdf;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Microsoft.Extensions.Logging;
using DranoRen.Services.PrintService;

namespace DranoRen.Platforms.Android.Services.PrintService;

public class MidariaPrintService : Java.Lang.Object, IPrintService, IServiceConnection, Handler.ICallback
{
    private readonly ILogger<MidariaPrintService> _logger;
    private const string SERVICE_PACKAGE = "de.midaria.payment.printservice";
    private const string SERVICE_CLASS = "de.midaria.payment.printservice.DirectPrintService";
    private const int TEXT_SIZE = 8;
    private const int PAPER_WIDTH_PX = 256;
    // 58mm paper ≈ 2.28 inches ≈ 2244 mils (thousandths of an inch)
    private const int PAPER_WIDTH_MILS = 2244;

    private HandlerThread? _returnChannelThread;
    /// <summary>
    /// Replies from the service arrive on the return thread's looper and go to HandleMessage.
    /// </summary>
    private Messenger? _returnChannel;
    private Messenger? _messenger;
    private bool _isBound;

    public bool IsConnected => _messenger != null;

    public MidariaPrintService(ILogger<MidariaPrintService> logger)
    {
        _logger = logger;

        // The thread must be started before its Looper is used to build the Handler below.
        _returnChannelThread = new HandlerThread("MidariaPrintReturnChannel", (int)global::Android.OS.ThreadPriority.UrgentAudio);
        _returnChannelThread.Start();
        _returnChannel = new Messenger(new Handler(_returnChannelThread.Looper, this));

        // Binding is asynchronous: true only means the request was accepted, and _messenger is set
        // later by OnServiceConnected.
        _isBound = Bind();
    }

    public Task<bool> IsAvailableAsync() => Task.FromResult(IsConnected);

    /// <summary>
    /// Throws rather than returning false when not connected, including right after construction
    /// before the bind callback arrives; true means the message was sent, not that it printed.
    /// </summary>
    public Task<bool> PrintAsync(string receiptText, bool forceDeviceSelection = false)
    {
        if (!IsConnected)
        {
            throw new InvalidOperationException("MIDARIA print service is not connected.");
        }

        var pdfData = CreatePdf(receiptText);

        var msgData = new Bundle();
        msgData.PutByteArray("pdfData", pdfData);

        // The message carries code 1 with both arguments zero; ReplyTo lets the service answer on
        // the return channel.
        var msgToSend = Message.Obtain(null, 1, 0, 0);
        msgToSend!.ReplyTo = _returnChannel;
        msgToSend.Data = msgData;

        _messenger!.Send(msgToSend);
        _logger.LogInformation("Receipt sent to MIDARIA print service ({ByteCount} bytes)", pdfData.Length);
        return Task.FromResult(true);
    }

    /// <summary>
    /// Only checks whether the component can be resolved on the device, without binding to it; any
    /// error counts as unavailable.
    /// </summary>
    public bool IsMidariaPrintServiceAvailable()
    {
        try
        {
            var intent = GetServiceIntent();
            var resolveInfo = global::Android.App.Application.Context.PackageManager?.ResolveService(intent,
                global::Android.Content.PM.PackageInfoFlags.MatchDefaultOnly);
            return resolveInfo != null;
        }
        catch (System.Exception ex)
        {
            _logger.LogDebug(ex, "Error checking MIDARIA print service availability");
            return false;
        }
    }

    public void OnServiceConnected(ComponentName? name, IBinder? service)
    {
        _logger.LogInformation("MIDARIA print service connected: {Package}", name?.PackageName);
        // From here on IsConnected is true and PrintAsync can send.
        _messenger = new Messenger(service!);
    }

    public void OnServiceDisconnected(ComponentName? name)
    {
        _logger.LogInformation("MIDARIA print service disconnected: {Package}", name?.PackageName);
        // A disconnect clears the messenger but keeps the binding, so Android may reconnect and
        // call OnServiceConnected again.
        _messenger = null;
    }

    /// <summary>
    /// Replies are accepted as handled and otherwise ignored.
    /// </summary>
    public bool HandleMessage(Message responseMessage) => true;

    private bool Bind()
    {
        if (IsConnected) return true;
        // AutoCreate starts the service if needed and keeps it running while the binding exists.
        var result = global::Android.App.Application.Context!.BindService(GetServiceIntent(), this, global::Android.Content.Bind.AutoCreate);
        _logger.LogDebug("MIDARIA print service bind result: {Result}", result);
        return result;
    }

    private void Unbind()
    {
        // Bound even while not (or no longer) connected, so that binding is released too.
        if (!_isBound) return;
        try { _messenger?.Dispose(); } finally { _messenger = null; }
        global::Android.App.Application.Context!.UnbindService(this);
        _isBound = false;
    }

    private Intent GetServiceIntent()
    {
        var intent = new Intent();
        intent.SetComponent(new ComponentName(SERVICE_PACKAGE, SERVICE_CLASS));
        return intent;
    }

    private byte[] CreatePdf(string receiptText)
    {
        var page = CreatePageLayout(receiptText);
        // The view is laid out at the 256px paper width before being drawn onto the PDF page;
        // exact measure specs make the lines wrap at that width.
        page.Measure(global::Android.Views.View.MeasureSpec.MakeMeasureSpec(PAPER_WIDTH_PX, MeasureSpecMode.Exactly),
            global::Android.Views.View.MeasureSpec.MakeMeasureSpec(1024, MeasureSpecMode.Exactly));
        page.Layout(0, 0, PAPER_WIDTH_PX, 1024);

        // The page height of 8976 mils is four times the 2244-mil width, which is 646.3 points,
        // the same as the 1024px view height times the scale below.
        var mediaSize = new PrintAttributes.MediaSize("Thermal58", "Thermal58", PAPER_WIDTH_MILS, 8976);
        var attributes = new PrintAttributes.Builder()
            .SetMediaSize(mediaSize!)
            .SetMinMargins(PrintAttributes.Margins.NoMargins!)
            .Build();

        var doc = new PrintedPdfDocument(page.Context!, attributes!);
        try
        {
            var pdfPage = doc.StartPage(1);
            // The 256px view is scaled down to the page's width in points (72 per inch).
            var scale = PAPER_WIDTH_MILS * 72f / 1000 / PAPER_WIDTH_PX;
            pdfPage.Canvas.Scale(scale, scale);
            page.Draw(pdfPage.Canvas);
            doc.FinishPage(pdfPage);

            using var ms = new MemoryStream();
            doc.WriteTo(ms);
            return ms.ToArray();
        }
        finally
        {
            // Closed in finally so the document is released even if drawing or writing throws.
            doc.Close();
        }
    }

    private LinearLayout CreatePageLayout(string receiptText)
    {
        var ctx = global::Android.App.Application.Context!;
        var container = new LinearLayout(ctx)
        {
            Orientation = Orientation.Vertical,
            LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent)
        };
        container.SetBackgroundColor(global::Android.Graphics.Color.White);
        container.SetPadding(0, 0, 0, 0);

        var lines = receiptText.Replace("\r\n", "\n").Split('\n');
        foreach (var line in lines)
        {
            var tv = new TextView(ctx)
            {
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent),
                Text = string.IsNullOrEmpty(line) ? " " : line
            };
            tv.SetTypeface(Typeface.Monospace, TypefaceStyle.Normal);
            // The Px unit fixes the size at 8 view pixels whatever the screen density, and the PDF
            // scale turns that into about 5 points.
            tv.SetTextSize(global::Android.Util.ComplexUnitType.Px, TEXT_SIZE);
            tv.SetTextColor(global::Android.Graphics.Color.Black);
            tv.SetBackgroundColor(global::Android.Graphics.Color.White);
            container.AddView(tv);
        }

        return container;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // Unbinding comes first, before the reply channel and its thread are torn down.
            Unbind();
            try { _returnChannel?.Dispose(); } finally { _returnChannel = null; }
            // Quit stops the looper so the HandlerThread can end before it is disposed.
            try { _returnChannelThread?.Quit(); _returnChannelThread?.Dispose(); } finally { _returnChannelThread = null; }
        }
        base.Dispose(disposing);
    }
}
