/*
 * Adds cancellation to HttpWebRequest.GetResponseAsync: a token registration aborts the request,
 * and the WebException that the abort causes is turned into an OperationCanceledException carrying
 * the token.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace XCalendarApp.Common.Net
{
    public static class WebRequestExtensions
    {
        public static async Task<HttpWebResponse> GetResponseAsync(this HttpWebRequest request, CancellationToken ct)
        {
            // The registration is disposed when the call ends, so a later cancel no longer aborts;
            // useSynchronizationContext false runs the abort directly on the cancelling thread.
            using (ct.Register(() => request.Abort(), useSynchronizationContext: false))
                try
                {
                    // Make request asynchronously
                    return (HttpWebResponse)await request.GetResponseAsync();
                }
                catch (WebException e)
                {
                    // An aborted request is reported as an OperationCanceledException
                    if (ct.IsCancellationRequested)
                        throw new OperationCanceledException(e.Message, e, ct);
                    throw;
                }
        }
    }
}
