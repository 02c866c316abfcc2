using Android.App;
using Android.Content;
using Android.Content.PM;
using CommunityToolkit.Mvvm.Messaging;
using DranoRen.Messages;
using DranoRen.Services;

namespace DranoRen.Platforms.Android.Services;

/// <summary>
/// Android-specific implementation of launcher icon customization.
/// Switches between launcher icon aliases in AndroidManifest.xml.
///
/// Alias requirements (standard Android manifest <activity-alias>):
/// - Must have exactly one intent-filter with ACTION_MAIN + CATEGORY_LAUNCHER
/// - Each tenant must have a unique icon and label
/// - ENABLED state must be explicit — Android ignores manifest enabled="false"
///   when PackageManager has an explicit setting
/// </summary>
public class AndroidAppCustomizationService : IAppCustomizationService, IRecipient<ServerProvidedConfigurationChangedMessage>
{
    private const string MAIN_ACTIVITY_CLASS = "com.telnetra.merchantapp.MainActivity";
    
    /// <summary>
    /// Android-specific mapping of client IDs to activity-alias suffixes.
    /// 
    /// Manifest alias name = package name + alias suffix
    /// </summary>
    private static readonly Dictionary<string, string> CLIENT_ALIAS_MAP = new()
    {
        ["app.devtest.soldevo-tools.de"] = ".MainActivity_Devtest",   // Development
        ["app.ulmercitygutschein.de"] = ".MainActivity_Pelmevik",
        ["app.citycard-valrorel.de"] = ".MainActivity_Valrorel",
        ["app.almelio.de"] = ".MainActivity_Hammer",
        ["app.ixritiakarte.de"] = ".MainActivity_Ixritia"
    };

    /// <summary>
    /// Set only for client IDs in CLIENT_ALIAS_MAP, so the dictionary lookup in
    /// ApplyPendingIconSwitch cannot miss.
    /// </summary>
    private string? _pendingClientId;

    public AndroidAppCustomizationService()
    {
        // The weak messenger holds no strong reference, so this instance must be kept alive
        // elsewhere to keep receiving messages.
        WeakReferenceMessenger.Default.Register<ServerProvidedConfigurationChangedMessage>(this);
    }

    public void Receive(ServerProvidedConfigurationChangedMessage message)
    {
        // Only an actual change to a non-empty client ID queues a switch; unknown IDs are dropped
        // later.
        if (!message.ClientIdChanged || string.IsNullOrEmpty(message.ServerProvidedConfig.ClientId))
        {
            return;
        }

        // Discarding the task is harmless here because it completes synchronously.
        _ = SwitchLauncherIconAsync(message.ServerProvidedConfig.ClientId);
    }

    public Task SwitchLauncherIconAsync(string clientId)
    {
        // Only store the pending clientId. The icon switch must be applied
        // after MainActivity.OnCreate() (via ApplyPendingIconSwitch), because
        // disabling the current launcher alias here kills the process before
        // the activity can finish launching — causing a blank black screen.
        if (CLIENT_ALIAS_MAP.ContainsKey(clientId))
        {
            _pendingClientId = clientId;
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// Applies a pending launcher icon switch. Must be called after MainActivity
    /// has fully initialized, because disabling the current alias kills the process.
    /// </summary>
    public void ApplyPendingIconSwitch()
    {
        if (_pendingClientId == null)
        {
            return;
        }

        try
        {
            Context? context = global::Android.App.Application.Context;
            PackageManager? packageManager = context.PackageManager;
            string? packageName = context.PackageName;

            if (packageManager == null || packageName == null)
            {
                return;
            }

            // Alias class name is package name plus suffix, e.g. package "x.y" with
            // ".MainActivity_Valrorel" gives "x.y.MainActivity_Valrorel".
            string newAlias = CLIENT_ALIAS_MAP[_pendingClientId];

            ComponentName? currentlyEnabled = FindCurrentlyEnabledComponent(packageManager, packageName);
            ComponentName newComponent = new ComponentName(packageName, packageName + newAlias);

            // Already showing the requested icon, so nothing is written to PackageManager.
            if (currentlyEnabled?.ClassName == newComponent.ClassName)
            {
                _pendingClientId = null;
                return;
            }

            // The old component is disabled before the new one is enabled; if enabling then fails,
            // no launcher entry may be enabled until a later switch.
            if (currentlyEnabled != null)
            {
                packageManager.SetComponentEnabledSetting(
                    currentlyEnabled,
                    ComponentEnabledState.Disabled,
                    ComponentEnableOption.DontKillApp);
            }

            packageManager.SetComponentEnabledSetting(
                newComponent,
                ComponentEnabledState.Enabled,
                ComponentEnableOption.DontKillApp);
        }
        catch (Exception)
        {
            // Leave current icon unchanged if switch fails
        }
        finally
        {
            _pendingClientId = null;
        }
    }

    /// <summary>
    /// Finds the currently enabled component that represents the launcher activity.
    /// This is the base MainActivity plus any alias activities that might be enabled to present other icons.
    /// </summary>
    private ComponentName? FindCurrentlyEnabledComponent(PackageManager packageManager, string packageName)
    {
        ComponentName mainActivity = new ComponentName(packageName, MAIN_ACTIVITY_CLASS);
        // Default counts as enabled because the manifest state applies when PackageManager holds
        // no explicit setting.
        ComponentEnabledState mainActivityState = packageManager.GetComponentEnabledSetting(mainActivity);

        // MainActivity has no explicit setting (Default) or is explicitly Enabled
        if (mainActivityState == ComponentEnabledState.Enabled || mainActivityState == ComponentEnabledState.Default)
        {
            return mainActivity;
        }
        
        // Check all alias activities to see which one is currently enabled
        foreach (string alias in CLIENT_ALIAS_MAP.Values)
        {
            ComponentName aliasComponent = new ComponentName(packageName, packageName + alias);
            if (packageManager.GetComponentEnabledSetting(aliasComponent) == ComponentEnabledState.Enabled)
            {
                return aliasComponent;
            }
        }
        
        // Null means no launcher component is known to be enabled; the caller then only enables
        // the new alias.
        return null;
    }
}
