/*
 * Contract for switching the launcher icon by client id, with a separate step that applies a
 * pending switch.
 */
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Graphics;
using DranoRen.Common;
using System.Threading.Tasks;

namespace DranoRen.Services
{
    public interface IAppCustomizationService
    {
        Task SwitchLauncherIconAsync(string clientId);

        void ApplyPendingIconSwitch();
    }
}
