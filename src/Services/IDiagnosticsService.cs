namespace DranoRen.Services;

/// <summary>
/// Optional error reporting; callers look it up and skip logging when none is registered.
/// </summary>
public interface IDiagnosticsService
{
    /// <summary>
    /// showToUser asks for the error to be shown to the merchant as well as logged.
    /// </summary>
    Task LogExceptionAsync(Exception exception, string context, bool showToUser = false);
}
