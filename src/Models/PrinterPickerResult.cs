/*
 * Pairs a chosen printer option with whether to remember it.
 */
namespace DranoRen.Models
{
    public class PrinterPickerResult
    {
        public required PrinterOption SelectedPrinter { get; init; }
        public required bool RememberDevice { get; init; }
    }
}
