/*
 * Checks how CachedBearerTokenAuthenticationHandler fetches, shares and refreshes bearer tokens. A
 * counting token provider and an inner handler that records each request's token and answers with
 * a status set by the test are wired together by Client, and each test asserts on the number of
 * fetches and on the tokens seen, in order.
 */
using System.Net;
using DranoRen.Common.Authentication;
using Xunit;

namespace DranoRen.Tests.Rules;

public class BearerTokenHandlerTests
{
    // The handler caches per provider type, so each test gets its own type through the tag and
    // starts with an empty cache whatever ran before.
    sealed class Tokens<TTag> : ITokenProvider
    {
        /// <summary>
        /// Counts fetches, and the count also numbers the tokens: the first fetch gives t1, the
        /// second t2.
        /// </summary>
        public int Calls;
        /// <summary>
        /// Keeps each fetch open until the test completes this task.
        /// </summary>
        public Task Gate = Task.CompletedTask;

        public async Task<string> GetTokenAsync(CancellationToken cancellationToken)
        {
            var n = Interlocked.Increment(ref Calls);
            await Gate;
            return "t" + n;
        }
    }

    sealed class Server(Func<string, Task<HttpStatusCode>> answer) : HttpMessageHandler
    {
        public readonly List<string> TokensSeen = new();

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var token = request.Headers.Authorization!.Parameter!;
            // Requests can reach the handler at the same time, so the list is locked.
            lock (TokensSeen) TokensSeen.Add(token);
            return new HttpResponseMessage(await answer(token));
        }
    }

    static HttpClient Client<T>(Tokens<T> tokens, Server server) =>
        new(new CachedBearerTokenAuthenticationHandler<Tokens<T>>(tokens) { InnerHandler = server }) { BaseAddress = new Uri("http://127.0.0.1/") };

    [Fact]
    public async Task ConcurrentRequestsShareOneToken()
    {
        var gate = new TaskCompletionSource();
        var tokens = new Tokens<Shared> { Gate = gate.Task };
        var server = new Server(_ => Task.FromResult(HttpStatusCode.OK));
        using var client = Client(tokens, server);

        var requests = Enumerable.Range(0, 5).Select(_ => client.GetAsync("x")).ToList();
        // Gives all five requests time to reach the handler while the first fetch is still held at
        // the gate.
        await Task.Delay(100);
        gate.SetResult();
        await Task.WhenAll(requests);

        Assert.Equal(1, tokens.Calls);
        Assert.All(server.TokensSeen, t => Assert.Equal("t1", t));
    }

    sealed class Shared;

    [Fact]
    public async Task TwoRejectedRequestsRefreshOnceAndRetryOnce()
    {
        // Continuations run asynchronously so that SetResult in the second request does not run
        // the first request's retry inside the second's call.
        var bothRejected = new TaskCompletionSource<HttpStatusCode>(TaskCreationOptions.RunContinuationsAsynchronously);
        var rejected = 0;
        var tokens = new Tokens<Refreshed>();
        // Both requests hold the old token when they are turned away, so the second must not
        // throw away the token the first one fetched.
        var server = new Server(t =>
        {
            if (t != "t1") return Task.FromResult(HttpStatusCode.OK);
            // The first rejection waits until the second arrives, so both requests are turned away
            // holding t1.
            if (Interlocked.Increment(ref rejected) == 2) bothRejected.SetResult(HttpStatusCode.Unauthorized);
            return bothRejected.Task;
        });
        using var client = Client(tokens, server);

        var responses = await Task.WhenAll(client.GetAsync("a"), client.GetAsync("b"));

        Assert.All(responses, r => Assert.Equal(HttpStatusCode.OK, r.StatusCode));
        Assert.Equal(2, tokens.Calls);
        // One refresh gives t2, and both retries carry it.
        Assert.Equal(["t1", "t1", "t2", "t2"], server.TokensSeen);
    }

    sealed class Refreshed;

    [Fact]
    public async Task ASecondRejectionIsReturnedWithoutAnotherRetry()
    {
        var tokens = new Tokens<Rejected>();
        var server = new Server(_ => Task.FromResult(HttpStatusCode.Unauthorized));
        using var client = Client(tokens, server);

        // The retry with t2 is rejected too, and that response is returned without a third fetch.
        var response = await client.GetAsync("x");

        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
        Assert.Equal(["t1", "t2"], server.TokensSeen);
    }

    sealed class Rejected;
}
