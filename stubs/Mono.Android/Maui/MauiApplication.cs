// Stand-in for MAUI's Android application class (Microsoft.Maui.MauiApplication): builds the
// MauiApp on the main thread when Android creates the application and gives MAUI's Application
// its handler and MauiContext.
using Android.Runtime;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Hosting;

namespace Microsoft.Maui;

public abstract class MauiApplication : Android.App.Application, IPlatformApplication
{
    protected MauiApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
    {
        Current = this;
    }

    public static MauiApplication Current { get; private set; } = null!;

    public IServiceProvider Services { get; protected set; } = null!;

    public IApplication Application { get; protected set; } = null!;

    protected abstract MauiApp CreateMauiApp();

    /// <summary>Called by the device on the main thread once the application object exists, as Android does.</summary>
    public virtual void OnCreate()
    {
        IPlatformApplication.Current = this;
        // XAML's named font sizes ask the platform through this dependency service.
        Microsoft.Maui.Controls.DependencyService.Register<Microsoft.Maui.Controls.Internals.IFontNamedSizeService, FontNamedSizeService>();

        var mauiApp = CreateMauiApp();
        Services = mauiApp.Services;
        Application = Services.GetRequiredService<IApplication>();

        // Application.Current.Handler.MauiContext is how app code reaches the services.
        var handler = new HeadlessElementHandler();
        handler.SetMauiContext(new MauiContext(Services));
        ((Microsoft.Maui.Controls.Element)Application).Handler = handler;
    }
}
