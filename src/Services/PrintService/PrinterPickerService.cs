using DranoRen.Models;
using System.Threading.Tasks;

namespace DranoRen.Services.PrintService
{
    /// <summary>
    /// Asks through the printer picker that every page hosts, bound to the shell's shared view model.
    /// </summary>
    public class PrinterPickerService : IPrinterPickerService
    {
        /// <summary>
        /// A cancelled picker yields null, which callers treat as no printer chosen.
        /// </summary>
        public async Task<PrinterPickerResult> PickPrinterAsync()
        {
            return (await AppShell.PrinterPickerViewModel.ShowPickerAsync())!;
        }
    }
}
