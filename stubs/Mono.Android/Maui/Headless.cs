// Stand-in for the platform views MAUI's Android handlers create (Microsoft.Maui.Handlers on
// Android) and for its AlertDialog-based alert presenter: there is no screen, so a handler's
// platform view is a plain object and an alert waits in a list until the device answers it.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;

namespace Microsoft.Maui;

/// <summary>An open alert dialog; the device reads it and presses one of its buttons.</summary>
public sealed class PlatformAlert
{
    readonly AlertArguments _arguments;
    readonly Action<PlatformAlert> _closed;

    internal PlatformAlert(AlertArguments arguments, Action<PlatformAlert> closed)
    {
        _arguments = arguments;
        _closed = closed;
    }

    public string? Title => _arguments.Title;
    public string? Message => _arguments.Message;
    public string? Accept => _arguments.Accept;
    public string? Cancel => _arguments.Cancel;

    /// <summary>Presses the accept button (true) or the cancel button (false) and closes the dialog.</summary>
    public void Answer(bool accept)
    {
        _closed(this);
        _arguments.SetResult(accept);
    }
}

/// <summary>
/// A handler that gives the element a MauiContext; its platform element is the given object (the
/// activity for a window, as MAUI's Android WindowHandler has it) or a plain object.
/// </summary>
sealed class HeadlessElementHandler(object? platformElement = null) : ElementHandler<IElement, object>(ElementMapper)
{
    protected override object CreatePlatformElement() => platformElement ?? new object();
}

/// <summary>A view handler without a platform view, for the window's page (a Shell or a plain page).</summary>
sealed class HeadlessViewHandler : ViewHandler<IView, object>
{
    public HeadlessViewHandler() : base(ViewMapper) { }

    protected override object CreatePlatformView() => new();
}

/// <summary>
/// The window's services: the app's, plus the alert presenter that Controls' AlertManager looks up
/// by key (on Android it is the platform's own AlertDialog code).
/// </summary>
sealed class WindowServices(IServiceProvider inner, Func<Page, AlertArguments, Task<bool>> showAlert)
    : IServiceProvider, IKeyedServiceProvider
{
    const string DisplayAlertKey = "Microsoft.Maui.Controls.DisplayAlert";

    public object? GetService(Type serviceType) => inner.GetService(serviceType);

    public object? GetKeyedService(Type serviceType, object? serviceKey) =>
        DisplayAlertKey.Equals(serviceKey) && serviceType.IsInstanceOfType(showAlert)
            ? showAlert
            : (inner as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);

    public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
        GetKeyedService(serviceType, serviceKey)
        ?? throw new InvalidOperationException($"No service for type '{serviceType}' with key '{serviceKey}'.");
}

/// <summary>Named font sizes ("Large", "Micro" …) in the sizes MAUI's Android platform gives them.</summary>
sealed class FontNamedSizeService : IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Small => 14,
        NamedSize.Medium => 17,
        NamedSize.Large => 22,
        NamedSize.Body => 16,
        NamedSize.Caption => 12,
        NamedSize.Header => 96,
        NamedSize.Title => 24,
        NamedSize.Subtitle => 16,
        _ => 14,
    };
}
