/*
 * Contract for asking the user to pick a printer.
 */
using DranoRen.Models;
using System.Threading.Tasks;

namespace DranoRen.Services.PrintService
{
    public interface IPrinterPickerService
    {
        Task<PrinterPickerResult> PickPrinterAsync();
    }
}
