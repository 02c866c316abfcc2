// Stand-in for ZXing.Net.Maui.Controls' CameraBarcodeReaderView. The camera is the device
// stand-in's: it hands each grey frame to OnCameraFrame, which decodes it with ZXing.Net.
using ZXing.Net.Maui;

namespace ZXing.Net.Maui.Controls;

public class CameraBarcodeReaderView : View
{
    public static readonly BindableProperty IsDetectingProperty =
        BindableProperty.Create(nameof(IsDetecting), typeof(bool), typeof(CameraBarcodeReaderView), true);

    public bool IsDetecting
    {
        get => (bool)GetValue(IsDetectingProperty);
        set => SetValue(IsDetectingProperty, value);
    }

    public BarcodeReaderOptions Options { get; set; } = new();

    /// <summary>Raised on the camera's thread, as on a device; handlers move to the UI themselves.</summary>
    public event EventHandler<BarcodeDetectionEventArgs>? BarcodesDetected;

    /// <summary>One camera frame: 8-bit grey, row-major, width × height bytes.</summary>
    public void OnCameraFrame(byte[] luminance, int width, int height)
    {
        if (!IsDetecting)
            return;

        var options = Options;
        var reader = new BarcodeReaderGeneric
        {
            AutoRotate = options.AutoRotate,
            Options =
            {
                // ZXing.Net wants each format listed on its own, not as one combined flag value.
                PossibleFormats = Enum.GetValues<BarcodeFormat>()
                    .Where(f => options.Formats.HasFlag(f))
                    .Select(f => (ZXing.BarcodeFormat)f)
                    .ToList()
            }
        };
        var source = new RGBLuminanceSource(luminance, width, height, RGBLuminanceSource.BitmapFormat.Gray8);
        var found = options.Multiple ? reader.DecodeMultiple(source) : reader.Decode(source) is { } one ? [one] : null;
        if (found is not { Length: > 0 })
            return;

        BarcodesDetected?.Invoke(this, new BarcodeDetectionEventArgs(found.Select(r => new BarcodeResult(r.Text)).ToArray()));
    }
}
