// Stand-in for ZXing.Net.Maui's BarcodeFormat/BarcodeFormats, BarcodeReaderOptions, BarcodeResult
// and BarcodeDetectionEventArgs: the options and results the scanner page reads and sets.
namespace ZXing.Net.Maui;

/// <summary>Formats share ZXing.Net's flag values, so the decoder takes them as they are.</summary>
[Flags]
public enum BarcodeFormat
{
    Aztec = ZXing.BarcodeFormat.AZTEC,
    DataMatrix = ZXing.BarcodeFormat.DATA_MATRIX,
    Pdf417 = ZXing.BarcodeFormat.PDF_417,
    QrCode = ZXing.BarcodeFormat.QR_CODE
}

public static class BarcodeFormats
{
    public const BarcodeFormat TwoDimensional = BarcodeFormat.Aztec | BarcodeFormat.DataMatrix | BarcodeFormat.Pdf417 | BarcodeFormat.QrCode;
}

public record BarcodeReaderOptions
{
    public BarcodeFormat Formats { get; init; } = BarcodeFormats.TwoDimensional;

    /// <summary>Also try the frame turned by 90, 180 and 270 degrees.</summary>
    public bool AutoRotate { get; init; }

    /// <summary>Report every barcode in a frame rather than the first found.</summary>
    public bool Multiple { get; init; }
}

public class BarcodeResult(string value)
{
    public string Value { get; } = value;
}

public class BarcodeDetectionEventArgs(BarcodeResult[] results) : EventArgs
{
    public BarcodeResult[] Results { get; } = results;
}
