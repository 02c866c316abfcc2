// Stand-in for Android.Print and Android.Print.Pdf of Mono.Android (PrintManager, PrintDocumentAdapter,
// PrintAttributes, PrintedPdfDocument). The print dialog prints at once: it lays the document out
// and writes it into a PDF file in the device's data folder.
using Android.Content;
using Android.Graphics.Pdf;
using Android.OS;
using Device = Android.StandIn.Device;

namespace Android.Print
{
    public sealed class PrintManager : Java.Lang.Object
    {
        /// <summary>Runs the adapter on the main thread after this returns, as the print dialog does.</summary>
        public void Print(string printJobName, PrintDocumentAdapter documentAdapter, PrintAttributes? attributes) =>
            Device.PostToMain(() => Run(printJobName, documentAdapter, attributes ?? new PrintAttributes.Builder().Build()));

        static void Run(string name, PrintDocumentAdapter adapter, PrintAttributes attributes)
        {
            var signal = new CancellationSignal();
            var layout = new PrintDocumentAdapter.LayoutResultCallback();
            adapter.OnLayout(null, attributes, signal, layout, new Bundle());
            if (layout.Finished)
            {
                var file = Device.NewOutputFile(name, ".pdf");
                var write = new PrintDocumentAdapter.WriteResultCallback();
                adapter.OnWrite(new[] { PageRange.AllPages }, new ParcelFileDescriptor(file), signal, write);
                if (write.Finished)
                {
                    Device.Output?.Invoke("Gedruckt: " + file);
                }
                else
                {
                    File.Delete(file);
                    Device.Output?.Invoke("Druck fehlgeschlagen: " + write.Error);
                }
            }
            else
            {
                Device.Output?.Invoke("Druck fehlgeschlagen: " + layout.Error);
            }
        }
    }

    public abstract class PrintDocumentAdapter : Java.Lang.Object
    {
        public abstract void OnLayout(PrintAttributes? oldAttributes, PrintAttributes? newAttributes,
            CancellationSignal? cancellationSignal, LayoutResultCallback? callback, Bundle? extras);

        public abstract void OnWrite(PageRange[]? pages, ParcelFileDescriptor? destination,
            CancellationSignal? cancellationSignal, WriteResultCallback? callback);

        /// <summary>Tells the print dialog how the layout went.</summary>
        public class LayoutResultCallback : Java.Lang.Object
        {
            internal bool Finished { get; private set; }
            internal string? Error { get; private set; } = "abgebrochen";

            internal LayoutResultCallback() { }

            public virtual void OnLayoutFinished(PrintDocumentInfo? info, bool changed) => Finished = true;
            public virtual void OnLayoutFailed(string? error) => Error = error;
            public virtual void OnLayoutCancelled() { }
        }

        /// <summary>Tells the print dialog how writing the document went.</summary>
        public class WriteResultCallback : Java.Lang.Object
        {
            internal bool Finished { get; private set; }
            internal string? Error { get; private set; } = "abgebrochen";

            internal WriteResultCallback() { }

            public virtual void OnWriteFinished(PageRange[]? pages) => Finished = true;
            public virtual void OnWriteFailed(string? error) => Error = error;
            public virtual void OnWriteCancelled() { }
        }
    }

    public sealed class PageRange : Java.Lang.Object
    {
        PageRange() { }

        public static PageRange AllPages { get; } = new();
    }

    public enum PrintContentType
    {
        Document = 0,
    }

    public sealed class PrintDocumentInfo : Java.Lang.Object
    {
        PrintDocumentInfo() { }

        public sealed class Builder : Java.Lang.Object
        {
            // The stand-in's dialog names the file after the job, not the document.
            public Builder(string name) { }

            public Builder SetContentType(PrintContentType type) => this;
            public Builder SetPageCount(int pageCount) => this;
            public PrintDocumentInfo Build() => new();
        }
    }

    public sealed class PrintAttributes : Java.Lang.Object
    {
        // The default paper of the stand-in's print dialog: ISO A4.
        internal MediaSize Media { get; private init; } = new("ISO_A4", "A4", 8268, 11693);

        /// <summary>A paper size in thousandths of an inch.</summary>
        public sealed class MediaSize : Java.Lang.Object
        {
            public MediaSize(string id, string label, int widthMils, int heightMils) => (WidthMils, HeightMils) = (widthMils, heightMils);

            internal int WidthMils { get; }
            internal int HeightMils { get; }
        }

        public sealed class Margins : Java.Lang.Object
        {
            Margins() { }

            public static Margins NoMargins { get; } = new();
        }

        public sealed class Builder : Java.Lang.Object
        {
            MediaSize? _media;

            public Builder SetMediaSize(MediaSize mediaSize)
            {
                _media = mediaSize;
                return this;
            }

            // Pages are drawn edge to edge here, so the margins change nothing.
            public Builder SetMinMargins(Margins margins) => this;

            public PrintAttributes Build() => _media == null ? new() : new() { Media = _media };
        }
    }
}

namespace Android.Print.Pdf
{
    /// <summary>A PDF whose pages have the paper size of the print attributes (mils to points).</summary>
    public sealed class PrintedPdfDocument : PdfDocument
    {
        readonly PrintAttributes _attributes;

        public PrintedPdfDocument(Context context, PrintAttributes attributes) => _attributes = attributes;

        public Page StartPage(int pageNumber) => StartPage(new PageInfo.Builder(
            _attributes.Media.WidthMils * 72 / 1000, _attributes.Media.HeightMils * 72 / 1000, pageNumber).Create());
    }
}
