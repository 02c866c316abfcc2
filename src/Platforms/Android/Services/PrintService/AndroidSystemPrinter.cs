/*
 * Prints plain receipt text through Android's system print framework. PrintAsync gives a
 * ReceiptPrintDocumentAdapter to the current activity's PrintManager and reports success once the
 * job is queued. The system print dialog then drives the adapter: OnLayout creates a fresh
 * PdfDocument and declares one page, and OnWrite draws the text onto that page and streams the PDF
 * to the destination. The adapter's _pdfDocument is the state those two callbacks share, so a
 * write depends on a layout having run before it.
 */
using DranoRen.Services.PrintService;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Pdf;
using Android.OS;
using Android.Print;
using Android.Print.Pdf;
using Microsoft.Extensions.Logging;
using System.IO;

namespace DranoRen.Platforms.Android.Services.PrintService;

public class AndroidSystemPrinter
{
    private readonly ILogger<AndroidSystemPrinter> _logger;

    public AndroidSystemPrinter(ILogger<AndroidSystemPrinter> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// Returns false for empty text, a missing activity or PrintManager, or any exception while
    /// starting the job; true only means the job was handed to the system, not that anything
    /// printed.
    /// </summary>
    public Task<bool> PrintAsync(string receiptText)
    {
        if (string.IsNullOrEmpty(receiptText))
        {
            _logger.LogWarning("Print content is empty");
            return Task.FromResult(false);
        }

        try
        {
            // PrintManager is taken from the foreground activity, so printing needs a current
            // activity to exist.
            var activity = Microsoft.Maui.ApplicationModel.Platform.CurrentActivity;
            if (activity == null)
            {
                _logger.LogError("No current activity available for printing");
                return Task.FromResult(false);
            }

            var printManager = (PrintManager?)activity.GetSystemService(Context.PrintService);
            if (printManager == null)
            {
                _logger.LogError("PrintManager not available");
                return Task.FromResult(false);
            }

            var adapter = new ReceiptPrintDocumentAdapter(receiptText, _logger);
            // The job name follows the pattern Receipt_yyyyMMdd_HHmmss in local time, so two jobs
            // started within the same second share a name.
            var jobName = $"Receipt_{DateTime.Now:yyyyMMdd_HHmmss}";

            // Null print attributes leave paper size and the other settings to the system print
            // dialog.
            printManager.Print(jobName, adapter, null);
            _logger.LogInformation("Print job started: {JobName}", jobName);
            return Task.FromResult(true);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error initiating print");
            return Task.FromResult(false);
        }
    }

    // Android PrintDocumentAdapter that renders text line by line into a single-page PDF.
    // Text is clipped horizontally at the page edge rather than wrapped.
    private class ReceiptPrintDocumentAdapter : PrintDocumentAdapter
    {
        private readonly string _content;
        private readonly ILogger _logger;
        /// <summary>
        /// Created in OnLayout and closed and cleared after every OnWrite, so each write needs a
        /// layout before it.
        /// </summary>
        private PdfDocument? _pdfDocument;

        private const int TEXT_SIZE = 12;
        // Barely any margin so lines use the full paper width.
        private const int MARGIN = 2;
        private const string FILENAME = "receipt.pdf";

        public ReceiptPrintDocumentAdapter(string content, ILogger logger)
        {
            _content = content;
            _logger = logger;
        }

        public override void OnLayout(PrintAttributes? oldAttributes, PrintAttributes? newAttributes,
            CancellationSignal? cancellationSignal, LayoutResultCallback? callback, Bundle? extras)
        {
            try
            {
                // The framework may call OnLayout again when the user changes settings, so any
                // earlier document is disposed before the new one replaces it.
                _pdfDocument?.Dispose();
                _pdfDocument = new PdfDocument();

                if (cancellationSignal?.IsCanceled == true)
                {
                    callback?.OnLayoutCancelled();
                    return;
                }

                // Always one page, however long the text is; OnWrite stretches the page height
                // instead.
                var info = new PrintDocumentInfo.Builder(FILENAME)
                    .SetContentType(PrintContentType.Document)
                    .SetPageCount(1)
                    .Build();

                // Passing true reports that the layout changed, so the framework asks for a new
                // write.
                callback?.OnLayoutFinished(info, true);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in OnLayout");
                callback?.OnLayoutFailed(ex.Message);
            }
        }

        public override void OnWrite(PageRange[]? pages, ParcelFileDescriptor? destination,
            CancellationSignal? cancellationSignal, WriteResultCallback? callback)
        {
            try
            {
                // Reached when OnWrite runs without an OnLayout before it, or after an earlier
                // write has already released the document.
                if (_pdfDocument == null)
                {
                    callback?.OnWriteFailed("PDF document not initialized");
                    return;
                }

                var lines = _content.Replace("\r\n", "\n").Split('\n');
                // Fixed width; the height is at least 550pt (roughly 200mm at 72pt/inch) and grows
                // by a line's 16pt for each line, so every line of the text is on the page.
                var height = Math.Max(550, TEXT_SIZE + 2 + (TEXT_SIZE + 4) * lines.Length);
                // The page is 227 points wide and has page number 0. For example, 40 lines give 14
                // + 16 × 40 = 654 points, above the 550 minimum, and 34 lines are the smallest
                // count to go over it (558).
                var pageInfo = new PdfDocument.PageInfo.Builder(227, height, 0).Create();

                var page = _pdfDocument.StartPage(pageInfo);
                if (page == null)
                {
                    callback?.OnWriteFailed("Failed to start PDF page");
                    return;
                }

                var canvas = page.Canvas;
                if (canvas == null)
                {
                    callback?.OnWriteFailed("Failed to obtain canvas for PDF page");
                    return;
                }

                DrawContent(canvas, lines);
                _pdfDocument.FinishPage(page);

                // Cancellation is checked only after the page has been drawn, just before the
                // bytes are written.
                if (cancellationSignal?.IsCanceled == true)
                {
                    callback?.OnWriteCancelled();
                    _pdfDocument.Close();
                    return;
                }

                // A null destination throws here and is reported through OnWriteFailed by the
                // catch below; the invoker wraps the Java stream as a .NET Stream for WriteTo.
                using var output = new Java.IO.FileOutputStream(destination!.FileDescriptor);
                using var javaOutput = new global::Android.Runtime.OutputStreamInvoker(output);
                _pdfDocument.WriteTo(javaOutput);
                // All pages are reported as written, which matches the single page declared in
                // OnLayout.
                callback?.OnWriteFinished(new[] { PageRange.AllPages! });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error in OnWrite");
                callback?.OnWriteFailed(ex.Message);
            }
            finally
            {
                // Runs on success, failure and cancellation alike, so the next write always needs
                // a new layout.
                _pdfDocument?.Close();
                _pdfDocument = null;
            }
        }

        private void DrawContent(Canvas canvas, string[] lines)
        {
            using var paint = new global::Android.Graphics.Paint
            {
                AntiAlias = true,
                Color = global::Android.Graphics.Color.Black,
                TextSize = TEXT_SIZE
            };
            // Monospace gives every character the same advance width, so columns built from spaces
            // stay aligned.
            paint.SetTypeface(Typeface.Monospace);

            // The first baseline is at 14pt and each following line is 16pt lower (14 + 16n); the
            // page is made high enough for all of them.
            var y = TEXT_SIZE + 2;
            foreach (var line in lines)
            {
                // Empty lines draw nothing but still move y down, which keeps blank rows in the
                // printout.
                canvas.DrawText(line, MARGIN, y, paint);
                y += TEXT_SIZE + 4;
            }
        }
    }
}
