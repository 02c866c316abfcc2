/*
 * Backs the rule tests with in-memory versions of secure storage, preferences, logging, dialogs
 * and the payment API. Each exposes public fields that a test sets to arrange answers or reads to
 * check calls. Storage and preferences keep plain dictionaries, and the logger and dialog service
 * collect formatted text. FakeApi answers from replaceable delegates that throw
 * HttpRequestException by default, so a test that doesn't set them sees the API as unreachable.
 */
using System.Globalization;
using DranoRen.Services.DialogService;
using DranoRen.Services.PaymentApiConnector;
using DranoRen.Services.PaymentApiConnector.Requests;
using DranoRen.Services.PaymentApiConnector.Responses;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Storage;

namespace DranoRen.Tests.Rules;

// In-memory stand-ins for what the rules under test reach outside themselves.

sealed class MemorySecureStorage : ISecureStorage
{
    /// <summary>
    /// Public so tests can seed keys or assert emptiness; a missing key reads back as null, just as
    /// a value that was never saved does.
    /// </summary>
    public readonly Dictionary<string, string> Values = new();
    public Task<string?> GetAsync(string key) => Task.FromResult(Values.GetValueOrDefault(key));
    public Task SetAsync(string key, string value) { Values[key] = value; return Task.CompletedTask; }
    public bool Remove(string key) => Values.Remove(key);
    public void RemoveAll() => Values.Clear();
}

sealed class MemoryPreferences : IPreferences
{
    /// <summary>
    /// sharedName is ignored by every member, so all shared names use this one dictionary.
    /// </summary>
    public readonly Dictionary<string, object?> Values = new();
    public bool ContainsKey(string key, string? sharedName = null) => Values.ContainsKey(key);
    public void Remove(string key, string? sharedName = null) => Values.Remove(key);
    public void Clear(string? sharedName = null) => Values.Clear();
    public void Set<T>(string key, T value, string? sharedName = null) => Values[key] = value;
    /// <summary>
    /// The stored object is cast to T, so reading a key as a type other than the one stored throws
    /// InvalidCastException instead of returning the default.
    /// </summary>
    public T Get<T>(string key, T defaultValue, string? sharedName = null) =>
        Values.TryGetValue(key, out var v) ? (T)v! : defaultValue;
}

/// <summary>Keeps every formatted log line, so a test can see which printer was asked to print.</summary>
sealed class LogLines<T> : ILogger<T>
{
    public readonly List<string> Lines = new();
    /// <summary>
    /// Scopes are not tracked; null is returned because nothing needs disposing.
    /// </summary>
    public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
    /// <summary>
    /// Every level is captured, so a test sees all lines.
    /// </summary>
    public bool IsEnabled(LogLevel logLevel) => true;
    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter)
    {
        // The message is formatted immediately and the list is locked, so lines from concurrent
        // callers are not lost.
        lock (Lines) Lines.Add(formatter(state, exception));
    }
}

sealed class FakeDialogs : IDialogService
{
    /// <summary>
    /// Only errors are recorded, as "title: message", the form the tests compare against.
    /// </summary>
    public readonly List<string> Errors = new();
    public Task ShowErrorAsync(string title, string message, string buttonText = "OK") { Errors.Add($"{title}: {message}"); return Task.CompletedTask; }
    public Task ShowMessageAsync(string title, string message, string buttonText = "OK") => Task.CompletedTask;
    public Task ShowReceiptAsync(string transactionNumber, string title, string message) => Task.CompletedTask;
    /// <summary>
    /// Answers null, as a cancelled prompt does.
    /// </summary>
    public Task<string?> ShowTextPromptAsync(string title, string message, string confirmButtonText) => Task.FromResult<string?>(null);
    public void CloseAllDialogs() { }
}

/// <summary>Answers the two reads the view models make; every other call is a test fault.</summary>
sealed class FakeApi : IPaymentApiClientFactory, IPaymentApiAuthenticatedClient
{
    public Func<string, GetReceiptsResponse> Receipt = _ => throw new HttpRequestException("offline");
    public Func<GetTransactionsRequest, PaginatedList<GetTransactionsResponse>> Transactions = _ => throw new HttpRequestException("offline");
    /// <summary>
    /// Page numbers in call order, including pages whose delegate throws, since the number is added
    /// before the delegate runs.
    /// </summary>
    public readonly List<int> PagesAsked = new();

    /// <summary>
    /// Returns itself, so calls through the factory reach these delegates.
    /// </summary>
    public IPaymentApiAuthenticatedClient CreateClient() => this;
    public IPaymentApiUnauthenticatedClient CreatePublicClient() => throw new NotSupportedException();
    public Task<GetReceiptsResponse> GetReceiptAsync(string transactionNumber, CancellationToken ct = default) => Task.FromResult(Receipt(transactionNumber));
    public Task<PaginatedList<GetTransactionsResponse>> GetTransactionsAsync(GetTransactionsRequest request, CancellationToken ct = default)
    {
        PagesAsked.Add(request.PageNumber);
        return Task.FromResult(Transactions(request));
    }
    /// <summary>
    /// Anything beyond the two reads fails the test with NotSupportedException.
    /// </summary>
    public Task<CreateTransactionResponse> CreateChargeAsync(CreateChargeRequest request, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<CreateTransactionResponse> CreatePaymentAsync(CreatePaymentRequest request, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<GetCardResponse> GetCardAsync(string cardUid, CancellationToken ct = default) => throw new NotSupportedException();
    public Task<GetDeviceConfigurationResponse> GetDeviceConfigurationAsync(CancellationToken ct = default) => throw new NotSupportedException();
    public Task UpdateDeviceInfoAsync(UpdateDeviceInfoRequest request, CancellationToken ct = default) => throw new NotSupportedException();
    public Task IsCardAuthorizedForDepositAsync(string cardUid, CancellationToken ct = default) => throw new NotSupportedException();
}

/// <summary>Runs a test under the invariant culture, where the currency format is "¤n" ("€12.50").</summary>
sealed class InvariantCulture : IDisposable
{
    /// <summary>
    /// Field initializers run before the constructor body, so this captures the culture in force
    /// before the switch.
    /// </summary>
    readonly CultureInfo _previous = CultureInfo.CurrentCulture;
    public InvariantCulture() => CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
    public void Dispose() => CultureInfo.CurrentCulture = _previous;
}
