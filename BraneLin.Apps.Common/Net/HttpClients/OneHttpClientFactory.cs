/*
 * Creates OneHttpClient instances and caches one per combination of requirements, media type,
 * credential, redirect flag and response encoding. A repeated request for the same combination
 * gets the same shared instance. On macOS a Basic Authorization header is preset from the
 * credential. Dispose disposes every cached client, reporting failures one by one, and then
 * empties the cache.
 */
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Platform;
using BraneLin.Apps.Common.Net.Settings;
using BraneLin.Apps.Common.Net.Types;
using System.Net.Http;
using System.Text;

namespace BraneLin.Apps.Common.Net.HttpClients;

public class OneHttpClientFactory(IHttpMessageHandlerFactory httpClientHandlerFactory, IDeviceInfo deviceInfo, ILogger logger) : IDisposable
{
    private readonly Dictionary<string, OneHttpClient> _cache = new();

    public OneHttpClient Create(XHttpClientRequirements httpClientRequirements,
        string mediaType, HttpCredential serverCredential = null,
        bool allowAutoRedirect = true, bool addUserAgentHeader = false, Encoding responseEncoding = null)
    {
        // The key uses each part's ToString. HttpCredential's includes the password, so the same
        // user with a changed password gets a separate client.
        var id = $"{httpClientRequirements}_{mediaType}_{serverCredential}_{allowAutoRedirect}_{responseEncoding}";
        if (_cache.ContainsKey(id))
        {
            return _cache[id];
        }

        var httpClient = new HttpClient(httpClientHandlerFactory.CreateHttpHandler(httpClientRequirements, serverCredential,
            allowAutoRedirect));

        // In MacOS the 'Authorization' header is defined here explicitly
        if (deviceInfo.GetOSType() == OSType.MacOS && serverCredential != null)
        {
            var encodedLoginPassword = serverCredential.Domain != null ? 
                $"{serverCredential.Domain}\\{serverCredential.UserName}:{serverCredential.Password}" : 
                $"{serverCredential.UserName}:{serverCredential.Password}";
            var authValue = $"Basic {Convert.ToBase64String(Encoding.UTF8.GetBytes(encodedLoginPassword))}";
            httpClient.DefaultRequestHeaders.Add("Authorization", authValue);
        }

        // The cached instance is handed to every later caller with the same key, and it is
        // disposed by this factory's Dispose.
        var client = new OneHttpClient(logger, httpClient, mediaType, addUserAgentHeader, responseEncoding);
        _cache[id] = client;
        return client;
    }

    public void Dispose()
    {
        foreach (var id in _cache.Keys)
        {
            // Each dispose is guarded separately, so one failing client does not stop the rest
            // from being disposed before the cache is cleared.
            try
            {
                _cache[id].Dispose();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
        }

        _cache.Clear();
    }
}
