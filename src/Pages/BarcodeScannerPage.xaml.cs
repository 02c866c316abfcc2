using DranoRen.ViewModels;
using System.Linq;
using ZXing.Net.Maui;

namespace DranoRen.Pages;

public partial class BarcodeScannerPage : ContentPage
{

    private readonly BarcodeScannerPageViewModel _viewModel;

    public BarcodeScannerPage(BarcodeScannerPageViewModel viewModel)
    {
        InitializeComponent();
        _viewModel = viewModel;
        BindingContext = _viewModel;

        // LIFECYCLE: Sofort bei Verlassen des Scanners die Kamera schließen
        this.Unloaded += async (sender, e) => {
            try {
                // Any failure here is swallowed, so leaving the page never throws. Awaited, as the
                // permission request and the camera listener need the UI thread.
                var camera = await BindBackCameraAsync(cameraBarcodeReaderView);
                camera?.Close();
            } catch { }
        };
        
        // WICHTIG: Format-Optimierung für Android
        cameraBarcodeReaderView.Options = new BarcodeReaderOptions
        {
            Formats = BarcodeFormats.TwoDimensional,
            AutoRotate = true,
            Multiple = false
        };
    }

    protected void BarcodesDetected(object sender, BarcodeDetectionEventArgs e)
    {
        // With no results, FirstOrDefault passes null to the view model.
        _viewModel.ProcessBarcode(e.Results.FirstOrDefault());
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        _viewModel.OnAppearing();
    }

    protected override void OnDisappearing()
    {
        base.OnDisappearing();
        _viewModel.OnDisappearing();
    }
    private async Task<AndroidX.Camera.Core.Impl.ICameraInternal> BindBackCameraAsync(ZXing.Net.Maui.Controls.CameraBarcodeReaderView cameraBarcodeReaderView)
{
    var status = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<Microsoft.Maui.ApplicationModel.Permissions.Camera>();
    if (status != Microsoft.Maui.ApplicationModel.PermissionStatus.Granted) return null;

    // The handler exists only once the view is attached, so it must be called after that.
    var handler = cameraBarcodeReaderView.Handler as ZXing.Net.Maui.IBarcodeReaderHandler;
    // Read now: by the time the listener runs the page may be gone and its handler disconnected.
    var context = handler.PlatformView.Context;
    var providerFuture = AndroidX.Camera.Lifecycle.ProcessCameraProvider.GetInstance(context);
    // Completed by the listener with the camera it bound, which the caller then closes.
    var cameraReady = new TaskCompletionSource<AndroidX.Camera.Core.Impl.ICameraInternal?>();
    
    // Warten auf den Provider
    providerFuture.AddListener(new Java.Lang.Runnable(() => {
        var cameraProvider = (AndroidX.Camera.Lifecycle.ProcessCameraProvider)providerFuture.Get();
        var preview = new AndroidX.Camera.Core.Preview.Builder().Build();
        
        var cameraSelector = AndroidX.Camera.Core.CameraSelector.DefaultBackCamera;

        // UnbindAll clears every use case bound through the process-wide camera provider, not only
        // those of this page.
        cameraProvider.UnbindAll();

        if (cameraProvider.HasCamera(cameraSelector)) // Check if back camera exists
        {
            // The view's Context must be an ILifecycleOwner, or this cast throws on the main
            // thread.
            cameraReady.TrySetResult(cameraProvider.BindToLifecycle(
                (AndroidX.Lifecycle.ILifecycleOwner)context,
                cameraSelector,
                preview
            ) as AndroidX.Camera.Core.Impl.ICameraInternal);
        }
        else
        {
            // Without a back camera nothing is bound, so there is no camera to close.
            cameraReady.TrySetResult(null);
        }


    }), AndroidX.Core.Content.ContextCompat.GetMainExecutor(context));

    return await cameraReady.Task;
}

}
