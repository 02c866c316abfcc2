/*
 * Checks view-model rules: the busy tracking in ViewModelBase, TextPromptDialogViewModel's
 * one-prompt-at-a-time flow, and ReceiptsPageViewModel paging against FakeApi. Each test gets its
 * own FakeApi and FakeDialogs. Transactions is replaced per test to script which pages succeed,
 * and PagesAsked and Errors show what was requested and reported.
 */
using DranoRen.Services.PaymentApiConnector;
using DranoRen.Services.PaymentApiConnector.Responses;
using DranoRen.ViewModels;
using Microsoft.Maui;
using Xunit;

namespace DranoRen.Tests.Rules;

public class ViewModelRulesTests
{
    readonly FakeApi _api = new();
    readonly FakeDialogs _dialogs = new();

    public ViewModelRulesTests()
    {
        // The receipts list posts its change notices to the main thread.
        MainLoop.Start();
    }

    sealed class Worker : ViewModelBase
    {
        public readonly List<bool> Changes = new();
        /// <summary>
        /// Records every busy-state notification in order.
        /// </summary>
        protected override void OnIsBusyStateChanged(bool isBusy) => Changes.Add(isBusy);
        /// <summary>
        /// Ignores the token and wraps the given task.
        /// </summary>
        public Task Run(Task work) => IsBusyForAsync(_ => work, CancellationToken.None);
    }

    [Fact]
    public async Task BusyLastsUntilTheLastOverlappingWorkEndsEvenIfItThrows()
    {
        var vm = new Worker();
        var first = new TaskCompletionSource();
        var second = new TaskCompletionSource();
        var a = vm.Run(first.Task);
        // Both runs start before either finishes, so the work overlaps.
        var b = vm.Run(second.Task);

        first.SetResult();
        await a;
        // Still busy: the second run has not ended.
        Assert.True(vm.IsBusy);

        second.SetException(new TimeoutException());
        // The exception passes out of IsBusyForAsync, and busy is still cleared.
        await Assert.ThrowsAsync<TimeoutException>(() => b);
        Assert.False(vm.IsBusy);
        // Only two notifications, so overlapping runs are counted rather than toggling busy on
        // each call.
        Assert.Equal([true, false], vm.Changes);
    }

    [Fact]
    public async Task OnePromptAtATimeAndConfirmGivesTheTrimmedText()
    {
        var vm = new TextPromptDialogViewModel();
        var prompt = vm.ShowAsync("Referenz", "Bitte Referenz eingeben", "OK");

        // Record.Exception only sees a throw made during the call itself, so the second ShowAsync
        // must throw synchronously rather than return a faulted task.
        Assert.IsType<InvalidOperationException>(Record.Exception(() => { vm.ShowAsync("Referenz", "", "OK"); }));
        vm.InputText = "   ";
        // Whitespace-only input disables confirm.
        Assert.False(vm.ConfirmCommand.CanExecute(null));
        vm.InputText = "  R-17 ";
        vm.ConfirmCommand.Execute(null);

        Assert.Equal("R-17", await prompt);
        Assert.False(vm.IsVisible);
    }

    [Fact]
    public async Task ACancelledPromptGivesNullAndFreesThePrompt()
    {
        var vm = new TextPromptDialogViewModel();
        var prompt = vm.ShowAsync("Referenz", "", "OK");
        vm.InputText = "R-17";

        vm.CancelCommand.Execute(null);

        Assert.Null(await prompt);
        // Cancelling also clears the input.
        Assert.Equal((false, ""), (vm.IsVisible, vm.InputText));
        Assert.False(vm.ShowAsync("Referenz", "", "OK").IsCompleted);
    }

    [Fact]
    public async Task ACallerMayAskAgainAsSoonAsItsPromptIsConfirmedOrCancelled()
    {
        var vm = new TextPromptDialogViewModel();
        // ExecuteSynchronously runs the new ShowAsync inside Confirm or Cancel, as soon as the
        // prompt completes. It succeeds only if the view model frees its one-prompt guard before
        // completing the task; otherwise it would throw as above.
        Task<Task<string?>> AskAgainWhenAnswered(Task<string?> prompt) =>
            prompt.ContinueWith(_ => vm.ShowAsync("Referenz", "Bitte erneut", "OK"), TaskContinuationOptions.ExecuteSynchronously);

        var again = AskAgainWhenAnswered(vm.ShowAsync("Referenz", "", "OK"));
        vm.InputText = "R-17";
        vm.ConfirmCommand.Execute(null);
        var second = await again;
        Assert.False(second.IsCompleted);

        var third = AskAgainWhenAnswered(second);
        vm.CancelCommand.Execute(null);
        Assert.False((await third).IsCompleted);
        // Closing the answered prompt must not hide the new one opened from its continuation.
        Assert.True(vm.IsVisible);
    }

    /// <summary>
    /// One item per page, numbered "N" plus the page number, so the list shows which pages arrived.
    /// </summary>
    static PaginatedList<GetTransactionsResponse> Page(int number, bool hasNext) => new()
    {
        Items = [new GetTransactionsResponse { Number = $"N{number}", Currency = "EUR", Type = TransactionType.Payment, TransactionState = TransactionState.Success }],
        HasNextPage = hasNext,
    };

    ReceiptsPageViewModel Receipts() => new(_api, _dialogs);

    [Fact]
    public async Task PagingFollowsTheServerUntilTheLastPage()
    {
        // Page 1 reports a next page and page 2 is the last.
        _api.Transactions = r => Page(r.PageNumber, hasNext: r.PageNumber < 2);
        var vm = Receipts();

        await vm.RefreshReceiptsCommand.ExecuteAsync(null);
        Assert.Equal((true, false, false), (vm.HasMoreItems, vm.IsAtEndOfList, vm.IsRefreshing));

        await vm.LoadMoreReceiptsCommand.ExecuteAsync(null);
        // This call comes after the last page, so it must not request anything: PagesAsked stays
        // [1, 2].
        await vm.LoadMoreReceiptsCommand.ExecuteAsync(null);

        Assert.Equal(["N1", "N2"], vm.Receipts.Select(r => r.Number));
        Assert.Equal((false, true, false), (vm.HasMoreItems, vm.IsAtEndOfList, vm.IsLoadingMore));
        Assert.Equal([1, 2], _api.PagesAsked);
    }

    [Fact]
    public async Task AFailedPageKeepsTheListAndShowsAnError()
    {
        _api.Transactions = r => r.PageNumber == 1 ? Page(1, hasNext: true) : throw new HttpRequestException("offline");
        var vm = Receipts();
        await vm.RefreshReceiptsCommand.ExecuteAsync(null);

        // The failed page 2 keeps N1, and the loading flag is reset.
        await vm.LoadMoreReceiptsCommand.ExecuteAsync(null);
        Assert.Equal(["N1"], vm.Receipts.Select(r => r.Number));
        Assert.False(vm.IsLoadingMore);

        // A failed refresh keeps the list too, and closes paging until a page arrives.
        _api.Transactions = _ => throw new HttpRequestException("offline");
        await vm.RefreshReceiptsCommand.ExecuteAsync(null);
        Assert.Equal(["N1"], vm.Receipts.Select(r => r.Number));
        Assert.Equal((false, true), (vm.HasMoreItems, vm.IsAtEndOfList));
        // One error for the failed page and one for the failed refresh.
        Assert.Equal(2, _dialogs.Errors.Count);
    }

    [Fact]
    public async Task AFailedPageIsAskedForAgainOnTheNextScroll()
    {
        var down = true;
        // Page 2 fails while down is true and succeeds once it is false.
        _api.Transactions = r => r.PageNumber == 1 || !down ? Page(r.PageNumber, hasNext: true) : throw new HttpRequestException("offline");
        var vm = Receipts();
        await vm.RefreshReceiptsCommand.ExecuteAsync(null);
        await vm.LoadMoreReceiptsCommand.ExecuteAsync(null);

        down = false;
        // The retry asks for page 2 again rather than skipping past it, giving N1 then N2.
        await vm.LoadMoreReceiptsCommand.ExecuteAsync(null);

        Assert.Equal(["N1", "N2"], vm.Receipts.Select(r => r.Number));
    }
}
