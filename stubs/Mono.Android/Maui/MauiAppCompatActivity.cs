// Stand-in for MAUI's Android activity (Microsoft.Maui.MauiAppCompatActivity): creates the MAUI
// window from the application, hands it and its page a handler with the window's MauiContext,
// realizes the Shell's first page, presents alerts, and maps the activity lifecycle to the
// window's (Created/Activated/Deactivated/Stopped/Resumed/Destroying) as MAUI does on Android.
using Android.OS;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;

namespace Microsoft.Maui;

public class MauiAppCompatActivity : Android.App.Activity
{
    readonly List<PlatformAlert> _alerts = new();
    Window? _window;

    /// <summary>The MAUI window this activity shows.</summary>
    public Window? MauiWindow => _window;

    /// <summary>Alerts open on the screen, oldest first; the last one is on top.</summary>
    public IReadOnlyList<PlatformAlert> OpenAlerts
    {
        get { lock (_alerts) return _alerts.ToArray(); }
    }

    protected virtual void OnCreate(Bundle? savedInstanceState)
    {
        var app = MauiApplication.Current;
        var context = new MauiContext(new WindowServices(app.Services, ShowAlertAsync));
        var window = (Window)app.Application.CreateWindow(new ActivationState(context));
        _window = window;

        var handler = new HeadlessElementHandler(this);
        handler.SetMauiContext(context);
        window.Handler = handler;

        // Every page the app shows (the window's, the Shell's, pushed ones) gets a handler as on
        // Android; only then is it platform-enabled, which alerts wait for.
        window.DescendantAdded += (_, e) =>
        {
            if (e.Element is Page page)
                ShowPage(page, context);
            else if (e.Element is View view)
                ConnectOwnHandler(view, context);
        };
        ShowPage(window.Page, context);

        ((IWindow)window).Created();
    }

    protected virtual void OnStart() { }

    protected virtual void OnResume() => (_window as IWindow)?.Activated();

    protected virtual void OnPause() => (_window as IWindow)?.Deactivated();

    protected virtual void OnStop() => (_window as IWindow)?.Stopped();

    protected virtual void OnRestart() => (_window as IWindow)?.Resumed();

    protected virtual void OnDestroy() => (_window as IWindow)?.Destroying();

    /// <summary>The hardware back key; false when MAUI did not handle it and the activity would close.</summary>
    public virtual bool OnBackPressed() => (_window as IWindow)?.BackButtonClicked() ?? false;

    static void ShowPage(Page? page, IMauiContext context)
    {
        if (page == null)
            return;
        if (page.Handler == null)
        {
            var handler = new HeadlessViewHandler();
            handler.SetMauiContext(context);
            page.Handler = handler;
        }
        // Android's Shell renderer builds the current ShellContent's page as soon as it is shown.
        if (page is Shell { CurrentItem.CurrentItem.CurrentItem: IShellContentController content })
            content.GetOrCreateContent();
    }

    /// <summary>
    /// A view whose handler a library registered (not MAUI's own, which need a real screen) gets it
    /// as soon as it is added, as Android would create it when the page is shown.
    /// </summary>
    static void ConnectOwnHandler(View view, IMauiContext context)
    {
        if (view.Handler != null)
            return;
        var type = context.Handlers.GetHandlerType(view.GetType());
        if (type == null || type.Namespace?.StartsWith("Microsoft.Maui", StringComparison.Ordinal) != false)
            return;
        var handler = (IViewHandler)Activator.CreateInstance(type)!;
        handler.SetMauiContext(context);
        view.Handler = handler;
    }

    Task<bool> ShowAlertAsync(Page page, AlertArguments arguments)
    {
        var alert = new PlatformAlert(arguments, a => { lock (_alerts) _alerts.Remove(a); });
        lock (_alerts)
            _alerts.Add(alert);
        return arguments.Result.Task;
    }
}
