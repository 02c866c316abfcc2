/*
 * Printing contract: one method checks whether printing is available, and another prints receipt
 * text, with an optional switch to force device selection.
 */
using Microsoft.Maui.ApplicationModel;
using DranoRen.Services.BluetoothService;
using DranoRen.Services.DialogService;
using System.Threading.Tasks;

namespace DranoRen.Services.PrintService
{
    public interface IPrintService
    {
        Task<bool> IsAvailableAsync();
        Task<bool> PrintAsync(string receiptText, bool forceDeviceSelection = false);
    }
}
