using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using DranoRen.Messages;
using DranoRen.Models;
using DranoRen.Services;

namespace DranoRen.ViewModels;

/// <summary>
/// Maintenance notice from the theme. Singleton, so the notice is known to every page that shows
/// it, whichever page was created first.
/// </summary>
public partial class MaintenanceOverlayViewModel : ViewModelBase, IRecipient<MaintenanceNotificationChangedMessage>
{
    private MaintenanceConfiguration? _maintenance;

    [ObservableProperty]
    private bool _isVisible;

    [ObservableProperty]
    private string _title = string.Empty;

    [ObservableProperty]
    private string _message = string.Empty;

    public MaintenanceOverlayViewModel(IThemeService themeService)
    {
        WeakReferenceMessenger.Default.Register<MaintenanceNotificationChangedMessage>(this);

        // The persisted theme may have been loaded before this instance existed; its message is
        // then gone, so the current notice is taken from the theme service.
        _maintenance = themeService.MaintenanceConfig;
        UpdateVisibility();
    }

    public void Receive(MaintenanceNotificationChangedMessage message)
    {
        MainThreadInvoker.BeginInvoke(() =>
        {
            _maintenance = message.Maintenance;
            UpdateVisibility();
        });
    }

    /// <summary>
    /// The window is checked against the current time, so it is evaluated again whenever the
    /// notice is shown anew (a page appearing), not only when a new notice arrives.
    /// </summary>
    public void UpdateVisibility()
    {
        var maintenance = _maintenance;
        Title = maintenance?.Title ?? string.Empty;
        Message = maintenance?.Message ?? string.Empty;

        // A missing bound leaves that side of the window open.
        IsVisible = maintenance != null &&
                    (maintenance.From == null || Now(maintenance.From.Value) >= maintenance.From.Value) &&
                    (maintenance.To == null || Now(maintenance.To.Value) <= maintenance.To.Value);
    }

    /// <summary>
    /// DateTime comparison ignores the kind, so a bound given in UTC is compared with UTC now.
    /// </summary>
    private static DateTime Now(DateTime bound)
    {
        return bound.Kind == DateTimeKind.Utc ? DateTime.UtcNow : DateTime.Now;
    }
}
