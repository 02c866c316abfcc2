using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DranoRen.ViewModels;

/// <summary>
/// Represents the state and behavior for a prompt dialog that requests a single line of user input.
/// </summary>
/// <remarks>The prompt is displayed until the user selects either the confirm or cancel action. The task
/// returned by <see cref="ShowAsync"/> completes with the submitted value or a canceled result. Only one prompt can
/// be shown at a time; attempting to show a new prompt while one is active throws an exception.</remarks>
public partial class TextPromptDialogViewModel : ObservableObject
{
    /// <summary>
    /// Non-null exactly while a prompt is open. ShowAsync uses it to reject a second prompt, and
    /// Confirm or Cancel clear it and then complete it, so an awaiting caller resuming at once
    /// may show the next prompt.
    /// </summary>
    private TaskCompletionSource<string?>? _completionSource;

    /// <summary>
    /// Re-evaluates CanConfirm on every change, so the confirm button follows the typed text.
    /// </summary>
    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(ConfirmCommand))]
    private string _inputText = string.Empty;
    
    [ObservableProperty]
    private string _title = string.Empty;

    [ObservableProperty]
    private string _message = string.Empty;

    [ObservableProperty]
    private string _confirmButtonText = string.Empty;

    [ObservableProperty]
    private bool _isVisible;

    /// <summary>
    /// Displays the prompt with the specified title, message, and confirmation button text, and returns a task that
    /// completes with the entered value when the user confirms, or null if the prompt is canceled.
    /// </summary>
    /// <remarks>Only one prompt can be shown at a time. If a prompt is already being displayed, this method
    /// throws an exception.</remarks>
    /// <param name="title">The title displayed at the top of the prompt.</param>
    /// <param name="message">The message text that provides context or instructions to the user.</param>
    /// <param name="confirmButtonText">The text to display on the confirmation button.</param>
    /// <returns>A task that represents the asynchronous operation. The task result contains the user's input if confirmed; otherwise, null if the prompt is canceled.</returns>
    /// <exception cref="InvalidOperationException">Thrown if a prompt is already being shown when this method is called.</exception>
    public Task<string?> ShowAsync(string title, string message, string confirmButtonText)
    {
        if (_completionSource is not null)
        {
            throw new InvalidOperationException("A prompt is already being shown.");
        }

        _completionSource = new TaskCompletionSource<string?>();

        Title = title;
        Message = message;
        ConfirmButtonText = confirmButtonText;
        // Cleared so no earlier input carries over. With empty text CanConfirm is false until
        // something other than white space is typed.
        InputText = string.Empty;
        IsVisible = true;

        return _completionSource.Task;
    }

    /// <summary>
    /// Determines whether the confirmation action can be performed.
    /// </summary>
    /// <returns>True if the input text is not null, empty, or consists only of white-space characters; otherwise, false.</returns>
    private bool CanConfirm() => !string.IsNullOrWhiteSpace(InputText);

    /// <summary>
    /// Confirms the current input text and completes the asynchronous operation with the trimmed value.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanConfirm))]
    private void Confirm()
    {
        // Read before Reset clears InputText. For example, "  abc " gives "abc".
        var value = InputText.Trim();

        // The dialog is hidden before the awaiting caller resumes with the value.
        Reset();
        
        Interlocked.Exchange(ref _completionSource, null)?.SetResult(value);
    }

    /// <summary>
    /// Cancels the current operation and completes the associated completion source, if it exists.
    /// </summary>
    [RelayCommand]
    private void Cancel()
    {
        Reset();
        
        // Completes with null, the value ShowAsync documents for a canceled prompt. With no prompt
        // open, only Reset has an effect.
        Interlocked.Exchange(ref _completionSource, null)?.SetResult(null);
    }

    /// <summary>
    /// Resets the state of the object to its default values.
    /// </summary>
    private void Reset()
    {
        IsVisible = false;
        InputText = string.Empty;
    }
}
