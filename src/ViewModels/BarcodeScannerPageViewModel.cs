using System;
using CommunityToolkit.Mvvm.ComponentModel;
using DranoRen.Services;
using DranoRen.Services.BarcodeScanner;
using DranoRen.Services.Navigation;
using ZXing.Net.Maui;

namespace DranoRen.ViewModels
{
    /// <summary>
    /// implements INotifyPropertyChanged
    /// </summary>
    public partial class BarcodeScannerPageViewModel : ObservableObject
    {
        [ObservableProperty]
        private bool _isDetectingBarcodes = true;

        private readonly INavigationService _navigationService;
        private readonly IBarcodeScanResultService _scanResultService;

        public BarcodeScannerPageViewModel(INavigationService navigationService, IBarcodeScanResultService scanResultService)
        {
            _navigationService = navigationService;
            _scanResultService = scanResultService;
        }

        public void OnAppearing()
        {
            IsDetectingBarcodes = true;
            // Clearing here prevents a result from an earlier scan being read after this visit.
            _scanResultService.ClearResult();
        }

        public void OnDisappearing()
        {
            IsDetectingBarcodes = false;
        }

        public void ProcessBarcode(BarcodeResult? result)
        {
            // Work is queued on the main thread because the detection callback may arrive
            // elsewhere; detection stops first so later frames cannot set a second result, and a
            // frame queued before it stopped is dropped.
            MainThreadInvoker.BeginInvoke(new Action(async () =>
            {
                if (!IsDetectingBarcodes) return;
                IsDetectingBarcodes = false;
                if (result == null)
                {
                    // A null result still returns to the caller, carrying the German message
                    // meaning no barcode was recognised.
                    _scanResultService.SetResult(BarcodeScanResult.InvalidBarcode, "Es wurde kein Barcode erkannt.");
                }
                else
                {
                    _scanResultService.SetResult(BarcodeScanResult.Success, null, result.Value);
                }
                // Navigation runs only after the result is stored, so the calling page can read it
                // on return.
                await _navigationService.GoBackAsync();
            }));
        }
    }
}
