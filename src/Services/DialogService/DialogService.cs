/*
 * Checks dialog arguments on the calling thread, then shows alerts through the current Shell or
 * hands receipts and text prompts to view models exposed by AppShell, running the display work
 * through MainThreadInvoker. Error and message alerts make the same call and differ only by method
 * name.
 */
namespace DranoRen.Services.DialogService;

public class DialogService : IDialogService
{
    public Task ShowErrorAsync(string title, string message, string buttonText = "OK")
    {
        // Null or empty arguments throw here, before any UI work is queued, so the caller gets the
        // ArgumentException directly rather than from the returned task.
        ArgumentException.ThrowIfNullOrEmpty(title);
        ArgumentException.ThrowIfNullOrEmpty(message);
        ArgumentException.ThrowIfNullOrEmpty(buttonText);
        
        return MainThreadInvoker.InvokeAsync(async () =>
        {
            await Shell.Current.DisplayAlertAsync(title, message, buttonText);
        });
    }

    public Task ShowMessageAsync(string title, string message, string buttonText = "OK")
    {
        ArgumentException.ThrowIfNullOrEmpty(title);
        ArgumentException.ThrowIfNullOrEmpty(message);
        ArgumentException.ThrowIfNullOrEmpty(buttonText);
        
        return MainThreadInvoker.InvokeAsync(async () =>
        {
            await Shell.Current.DisplayAlertAsync(title, message, buttonText);
        });
    }

    public Task ShowReceiptAsync(string transactionNumber, string title, string message)
    {
        ArgumentException.ThrowIfNullOrEmpty(transactionNumber);
        ArgumentException.ThrowIfNullOrEmpty(title);
        ArgumentException.ThrowIfNullOrEmpty(message);

        return MainThreadInvoker.InvokeAsync(async () =>
        {
            await AppShell.ReceiptOverlayViewModel.ShowReceiptAsync(transactionNumber, title, message);
        });
    }

    public async Task<string?> ShowTextPromptAsync(string title, string message, string confirmButtonText)
    {
        ArgumentException.ThrowIfNullOrEmpty(title);
        ArgumentException.ThrowIfNullOrEmpty(message);
        ArgumentException.ThrowIfNullOrEmpty(confirmButtonText);

        // The prompt's answer, which may be null, is passed out of the main-thread delegate
        // through this completion source.
        TaskCompletionSource<string?> tcs = new TaskCompletionSource<string?>();
        // Get result on main thread
        await MainThreadInvoker.InvokeAsync(async () =>
        {
            string? dialogResult = await AppShell.TextPromptDialogViewModel.ShowAsync(title, message, confirmButtonText);
            tcs.SetResult(dialogResult);
        });

        // wait for the result asynchronously
        return await tcs.Task;
    }

    /// <summary>
    /// Executes the cancel command of all three overlay view models with a null parameter; unlike
    /// the other methods, this runs on the caller's thread without MainThreadInvoker.
    /// </summary>
    public void CloseAllDialogs()
    {
        AppShell.ReceiptOverlayViewModel.CancelCommand.Execute(null);
        AppShell.TextPromptDialogViewModel.CancelCommand.Execute(null);
        AppShell.PrinterPickerViewModel.CancelCommand.Execute(null);
    }
}
