/*
 * Implements the in-app billing plugin's purchase verification hook by calling a remote payment
 * service over HTTP. Warmup calls a health endpoint, while VerifyPurchase picks a store-specific
 * endpoint from the device OS and issues a GET. Both share one SingleWebRequest and bound each
 * call with a 15-second cancellation token. Both time their work with a Stopwatch and pass the
 * elapsed milliseconds to TrackEvent in a finally block, so the timing is passed on whether the
 * call succeeds or fails. VerifyPurchase turns every exception into false, whereas Warmup lets
 * exceptions reach its caller.
 */
namespace BraneLin.Licenses
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using System.Threading.Tasks;
    using BraneLin.Apps.Common.Analytics;
    using BraneLin.Apps.Common.Apps;
    using BraneLin.Apps.Common.ExceptionHandling;
    using BraneLin.Apps.Common.Net.HttpClients;
    using BraneLin.Apps.Common.Net.WebRequests;
    using BraneLin.Apps.Common.Platform;
    using Plugin.InAppBilling;
    ///<summary>
    ///Check that your app is setup correctly at https://developer.android.com/google/play/billing/billing_testing#configure-apk
    ///To verify that signature/payload is valid see: https://developer.android.com/google/play/billing/billing_integrate#verify-purchase
    ///</summary>
    internal class PurchaseVerificationService : IInAppBillingVerifyPurchase
    {
        private readonly IDeviceInfo _deviceInfo;
        private readonly IAppAnalytics _appAnalytics;
        private readonly IExceptionHandler _exceptionHandler;
        private readonly IApplicationInfo _applicationInfo;
        /// <summary>
        /// Shared by both calls; its CanProcessRequest decides whether VerifyPurchase contacts the
        /// server at all.
        /// </summary>
        private readonly SingleWebRequest _singleWebRequest;
        private readonly string _verificationServerBaseUrl;
        public PurchaseVerificationService(
            IDeviceInfo deviceInfo,
            IAppAnalytics appAnalytics,
            IExceptionHandler exceptionHandler,
            IApplicationInfo applicationInfo,
            SingleWebRequest singleWebRequest)
        {
            _deviceInfo = deviceInfo;
            _appAnalytics = appAnalytics;
            _exceptionHandler = exceptionHandler;
            _applicationInfo = applicationInfo;
            _singleWebRequest = singleWebRequest;

            // Fixed in the constructor; every endpoint URL is this base with a path appended.
            _verificationServerBaseUrl = "https://payment-service.example";
        }

        public async Task Warmup()
        {
            var url = $"{_verificationServerBaseUrl}{"/api/health"}";

            Stopwatch sw = new Stopwatch();
            sw.Start();
            // No catch here, so request failures and timeout cancellation propagate to the caller.
            try
            {
                using (var cancellationTokenSource = GetTimeoutCancellationTokenSource(15))
                {
                    await _singleWebRequest.Get(url, XHttpClientRequirements.Default, cancellationTokenSource.Token);
                }
            }
            finally
            {
                sw.Stop();
                TrackEvent($"Warmup", $"ElapsedMilliseconds", (int)sw.ElapsedMilliseconds);
            }
        }
        private CancellationTokenSource GetTimeoutCancellationTokenSource(int sec)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            // For sec = 15 this gives 15 * 1000 = 15000 ms; callers dispose the source through
            // using.
            cancellationTokenSource.CancelAfter(sec * (int)TimeSpan.FromSeconds(1).TotalMilliseconds);
            return cancellationTokenSource;
        }

        public async Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null)
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            try
            {
                // When this returns false, no request is sent and the method still returns true.
                if (_singleWebRequest.CanProcessRequest())
                {
                    // Called inside the try, so the NotSupportedException for an unsupported OS
                    // becomes a false result.
                    var url = GetVerificationUrl();
                    using (var cancellationTokenSource = GetTimeoutCancellationTokenSource(15))
                    {
                        _singleWebRequest.DelayBeforeAbort(url, cancellationTokenSource.Token, 5000);
                        var accessToken = await _singleWebRequest.Get(url, XHttpClientRequirements.Default, cancellationTokenSource.Token);
                    }
                }
                // The result depends only on whether the request completed without an exception.
                return true;
            }
            catch (Exception ex)
            {
                // An exception is first offered to the HTTP-specific handler; only if that does
                // not handle it is it reported as unexpected, and either way the method returns
                // false.
                if (!ex.TryHandleHttpRequestException(_exceptionHandler))
                {
                    _exceptionHandler.HandleUnexpectedError(ex);
                }
                return false;
            }
            finally
            {
                sw.Stop();
                TrackEvent($"VerifyPurchase", $"ElapsedMilliseconds", (int)sw.ElapsedMilliseconds);
            }
        }


        string GetVerificationUrl()
        {
            // Android uses the Play Store path, and iOS and MacOS share the Apple path; any other
            // OS throws.
            switch (_deviceInfo.GetOSType())
            {
                case OSType.Android:
                    return $"{_verificationServerBaseUrl}{"/api/VerifyPlayStore"}";
                case OSType.iOS:
                case OSType.MacOS:
                    return $"{_verificationServerBaseUrl}{"/api/VerifyAppleStore"}";
                default:
                    throw new NotSupportedException();
            }
        }

        void TrackEvent(string eventAction, string label = null, int value = 0)
        {
            //We currently don't want to track these
        }

    }
}
