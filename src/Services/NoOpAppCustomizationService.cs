namespace DranoRen.Services;

/// <summary>
/// The plain build has a single launcher icon, so there is nothing to switch.
/// </summary>
public class NoOpAppCustomizationService : IAppCustomizationService
{
    public Task SwitchLauncherIconAsync(string clientId)
    {
        return Task.CompletedTask;
    }

    public void ApplyPendingIconSwitch()
    {
    }
}
