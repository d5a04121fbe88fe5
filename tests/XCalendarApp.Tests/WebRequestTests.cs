/*
 * Exercises the framework's SingleWebRequest over real loopback connections. One test targets a
 * port with no listener; the other runs an HttpListener for two requests that answers 200 for
 * /config.json and 500 for anything else. They check that a body is returned, and that both a
 * refused connection and an error status throw HttpException, with the requested URL carried on
 * the error status case.
 */
using System.Net;
using System.Net.Sockets;
using BraneLin.Apps.Common.Net.Exceptions;
using BraneLin.Apps.Common.Net.WebRequests;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace XCalendarApp.Tests;

public class WebRequestTests
{
    private static SingleWebRequest CreateRequest() =>
        TestPlatform.Start(TestPlatform.CommonServices()).GetRequiredService<SingleWebRequest>();

    private static int FreePort()
    {
        // Port 0 lets the OS pick a free port. The port is read and the listener stopped, so
        // nothing listens there until a test opens it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Fact]
    public async Task Get_RefusedConnection_ThrowsHttpException()
    {
        var request = CreateRequest();

        // Nothing listens on the fresh port, so the connection is refused.
        await Assert.ThrowsAsync<HttpException>(() => request.Get($"http://127.0.0.1:{FreePort()}/config.json"));
    }

    [Fact]
    public async Task Get_ReturnsTheBody_AndAnErrorStatusThrowsHttpException()
    {
        var prefix = $"http://127.0.0.1:{FreePort()}/";
        using var listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        var server = Task.Run(async () =>
        {
            // Serves exactly two requests, matching the two Gets below; awaiting server then
            // completes and surfaces any error from the listener loop.
            for (var i = 0; i < 2; i++)
            {
                var context = await listener.GetContextAsync();
                var found = context.Request.Url.AbsolutePath == "/config.json";
                context.Response.StatusCode = found ? 200 : 500;
                var body = System.Text.Encoding.UTF8.GetBytes(found ? "{\"Messages\":[]}" : "boom");
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        });
        var request = CreateRequest();

        Assert.Equal("{\"Messages\":[]}", await request.Get(prefix + "config.json"));
        var ex = await Assert.ThrowsAsync<HttpException>(() => request.Get(prefix + "broken.json"));
        Assert.Equal(prefix + "broken.json", ex.RequestUrl);
        await server;
    }
}
