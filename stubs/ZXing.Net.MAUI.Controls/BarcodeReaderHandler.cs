// Stand-in for ZXing.Net.Maui's IBarcodeReaderHandler, its Android handler and UseBarcodeReader:
// the handler's platform view carries the Android Context the scanner page binds the camera to.
using Android.Content;
using Microsoft.Maui.Handlers;
using ZXing.Net.Maui.Controls;

namespace ZXing.Net.Maui
{
    public interface IBarcodeReaderHandler : IViewHandler
    {
        new Android.Views.View PlatformView { get; }
    }

    public class CameraBarcodeReaderViewHandler() : ViewHandler<CameraBarcodeReaderView, Android.Views.View>(ViewMapper), IBarcodeReaderHandler
    {
        // On Android a view's Context is its activity, which the window handler's platform view is.
        protected override Android.Views.View CreatePlatformView() =>
            new(VirtualView.Window?.Handler?.PlatformView as Context ?? Android.App.Application.Context);
    }
}

namespace ZXing.Net.Maui.Controls
{
    public static class AppHostBuilderExtensions
    {
        public static MauiAppBuilder UseBarcodeReader(this MauiAppBuilder builder) =>
            builder.ConfigureMauiHandlers(handlers => handlers.AddHandler<CameraBarcodeReaderView, CameraBarcodeReaderViewHandler>());
    }
}
