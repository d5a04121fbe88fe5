using System.Collections.Concurrent;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Net.Connectivity;
using BraneLin.Apps.Common.Net.HttpClients;
using BraneLin.Apps.Common.Net.Types;
using BraneLin.Apps.Common.Platform;
using HttpMethod = BraneLin.Apps.Common.Net.Types.HttpMethod;

namespace BraneLin.Apps.Common.Net.WebRequests;

/// <summary>
/// Sends one request outside any account scope. Each call builds its own HttpClient and disposes
/// it when the call ends, so the shared instance holds no client between calls. Failures surface
/// as OneHttpClient raises them: HttpException for refused connections and non-success statuses,
/// OperationCanceledException for cancellation and timeouts.
/// </summary>
public class SingleWebRequest(IHttpMessageHandlerFactory httpMessageHandlerFactory, IDeviceInfo deviceInfo, ILogger logger,
    INetworkConnectivity networkConnectivity)
{
    private readonly ConcurrentDictionary<(string Url, CancellationToken CancellationToken), DelayedAbort> _delayedAborts = new();

    /// <summary>
    /// False when the device has no internet access, so no request can be processed.
    /// </summary>
    public bool CanProcessRequest()
    {
        return networkConnectivity.GetStatus() == NetworkConnectivityStatus.InternetAccess;
    }

    /// <summary>
    /// The next Get or Post of this url with this token is aborted only delayInMilliseconds after
    /// the token is cancelled, so a response already on its way can still arrive.
    /// </summary>
    public void DelayBeforeAbort(string url, CancellationToken cancellationToken, int delayInMilliseconds)
    {
        _delayedAborts[(url, cancellationToken)] = new DelayedAbort(cancellationToken, delayInMilliseconds);
    }

    public Task<string> Get(string url, XHttpClientRequirements httpClientRequirements = default, CancellationToken cancellationToken = default)
    {
        return Execute(url, HttpMethod.Get, null, null, httpClientRequirements, cancellationToken);
    }

    public Task<string> Post(string url, string data, string contentType, XHttpClientRequirements httpClientRequirements = default, CancellationToken cancellationToken = default)
    {
        return Execute(url, HttpMethod.Post, data, contentType, httpClientRequirements, cancellationToken);
    }

    private async Task<string> Execute(string url, HttpMethod httpMethod, string data, string contentType,
        XHttpClientRequirements httpClientRequirements, CancellationToken cancellationToken)
    {
        _delayedAborts.TryRemove((url, cancellationToken), out var delayedAbort);
        try
        {
            using var oneHttpClientFactory = new OneHttpClientFactory(httpMessageHandlerFactory, deviceInfo, logger);
            var httpClient = oneHttpClientFactory.Create(httpClientRequirements, contentType);
            var response = await httpClient.ExecuteRequest(delayedAbort?.Token ?? cancellationToken, url, httpMethod, data);
            return response.ResponseContent;
        }
        finally
        {
            delayedAbort?.Dispose();
        }
    }

    /// <summary>
    /// Its token is cancelled a fixed delay after the caller's token is cancelled.
    /// </summary>
    private sealed class DelayedAbort : IDisposable
    {
        private readonly CancellationTokenSource _abortSource = new();
        private readonly CancellationTokenRegistration _registration;

        public DelayedAbort(CancellationToken cancellationToken, int delayInMilliseconds)
        {
            _registration = cancellationToken.Register(() => _abortSource.CancelAfter(delayInMilliseconds));
        }

        public CancellationToken Token => _abortSource.Token;

        public void Dispose()
        {
            // The registration goes first; its Dispose waits for a running callback, so the source
            // is never used after it is disposed.
            _registration.Dispose();
            _abortSource.Dispose();
        }
    }
}
