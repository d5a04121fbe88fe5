using System.Net;
using System.Text;
using BraneLin.Apps.Common.Apps;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Net.Exceptions;
using BraneLin.Apps.Common.Net.WebRequests;

namespace PrideTia.Apps.ViewModels.Dialogs.Debug.HttpHandling;

/// <summary>
/// Sends a few requests through SingleWebRequest and checks that each outcome surfaces as the
/// exception the app handles: a page, a missing page, an unknown host and a cancelled request.
/// Every test runs even when an earlier one fails; the result text has one line per test.
/// </summary>
public class HttpHandlingTests
{
    private readonly SingleWebRequest _webRequest = XDependencyService.Get<SingleWebRequest>();
    private readonly string _websiteUrl = XDependencyService.Get<IApplicationInfo>().WebsiteUrl;

    public async Task<string> RunTests()
    {
        var results = new List<HttpTestResult>
        {
            await RunTest("GetWebsite", () => _webRequest.Get(_websiteUrl)),
            await RunTest<HttpException>("GetNotFound", () => _webRequest.Get(_websiteUrl.TrimEnd('/') + "/http-handling-test-not-found"),
                ex => ex.HasHttpStatusCode(HttpStatusCode.NotFound)),
            await RunTest<HttpException>("GetUnknownHost", () => _webRequest.Get("https://unknown-host.invalid/"),
                ex => ex.StatusCode == null),
            await RunTest<OperationCanceledException>("GetCancelled", () => _webRequest.Get(_websiteUrl, default, new CancellationToken(true)),
                ex => true),
        };

        var text = new StringBuilder();
        foreach (var result in results)
        {
            text.AppendLine(result.Success
                ? $"{result.TestName}: OK"
                : $"{result.TestName}: {result.ErrorMessage}");
        }
        return text.ToString();
    }

    /// <summary>
    /// The request must succeed.
    /// </summary>
    private static async Task<HttpTestResult> RunTest(string testName, Func<Task> request)
    {
        try
        {
            await request();
            return new HttpTestResult { TestName = testName, Success = true };
        }
        catch (Exception ex)
        {
            return new HttpTestResult { TestName = testName, Success = false, ErrorMessage = new UnexpectedException(ex).Message };
        }
    }

    /// <summary>
    /// The request must fail with TException, and the exception must pass the check.
    /// </summary>
    private static async Task<HttpTestResult> RunTest<TException>(string testName, Func<Task> request, Func<TException, bool> check)
        where TException : Exception
    {
        try
        {
            await request();
            throw new ExpectedException();
        }
        catch (TException ex) when (check(ex))
        {
            return new HttpTestResult { TestName = testName, Success = true };
        }
        catch (Exception ex)
        {
            var error = ex is ExpectedException ? ex : new UnexpectedException(ex);
            return new HttpTestResult { TestName = testName, Success = false, ErrorMessage = error.Message };
        }
    }
}
