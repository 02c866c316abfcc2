namespace DranoRen.Services.BarcodeScanner;

/// <summary>
/// Default implementation of barcode scan result service.
/// Stores scan results for cross-component communication.
/// </summary>
public class BarcodeScanResultService : IBarcodeScanResultService
{
    /// <summary>
    /// Starts as the default enum value until a result is set.
    /// </summary>
    public BarcodeScanResult LastResult { get; private set; }
    public string? LastErrorMessage { get; private set; }
    public string? LastBarcodeValue { get; private set; }

    /// <summary>
    /// This overload always clears any earlier barcode value, so stale values never survive a new
    /// result.
    /// </summary>
    public void SetResult(BarcodeScanResult result, string? errorMessage = null)
    {
        LastResult = result;
        LastErrorMessage = errorMessage;
        LastBarcodeValue = null; // Clear barcode value on setting a new result
    }

    /// <summary>
    /// Use this overload when a scanned value must be kept together with the result.
    /// </summary>
    public void SetResult(BarcodeScanResult result, string? errorMessage, string? barcodeValue)
    {
        LastResult = result;
        LastErrorMessage = errorMessage;
        LastBarcodeValue = barcodeValue;
    }

    public void ClearResult()
    {
        LastResult = BarcodeScanResult.None;
        LastErrorMessage = null;
        LastBarcodeValue = null;
    }
}
