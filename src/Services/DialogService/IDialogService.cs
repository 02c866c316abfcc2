/*
 * Contract for app dialogs: errors, messages, receipts, and a text prompt whose answer may be
 * null.
 */
namespace DranoRen.Services.DialogService;

public interface IDialogService
{
    Task ShowErrorAsync(string title, string message, string buttonText = "OK");

    Task ShowMessageAsync(string title, string message, string buttonText = "OK");

    Task ShowReceiptAsync(string transactionNumber, string title, string message);

    Task<string?> ShowTextPromptAsync(string title, string message, string confirmButtonText);

    /// <summary>
    /// Closes every open dialog, whatever kind it is.
    /// </summary>
    void CloseAllDialogs();
}
