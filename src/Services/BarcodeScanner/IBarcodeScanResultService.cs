namespace DranoRen.Services.BarcodeScanner;

/// <summary>
/// None means no scan result is stored.
/// </summary>
public enum BarcodeScanResult
{
    None,
    Success,
    InvalidBarcode
}

/// <summary>
/// Service holding the result of the last barcode scan.
/// </summary>
public interface IBarcodeScanResultService
{
    BarcodeScanResult LastResult { get; }

    string? LastErrorMessage { get; }

    string? LastBarcodeValue { get; }

    void SetResult(BarcodeScanResult result, string? errorMessage = null);

    /// <summary>
    /// The shorter overload leaves the barcode value unset.
    /// </summary>
    void SetResult(BarcodeScanResult result, string? errorMessage, string? barcodeValue);

    void ClearResult();
}
