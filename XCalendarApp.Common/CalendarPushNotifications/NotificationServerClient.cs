/*
 * Registers this device, and its account or calendar subscriptions, with a remote push server
 * through JSON posts over HTTPS. Both public methods take the channel URI and service type from
 * the platform's IXPushNotifications, and the device ID from the application ID in
 * ApplicationSettings. RegisterDevice posts only when the URI differs from the one last stored in
 * settings. It stores the new URI only after the post succeeds, so a failed post is tried again on
 * a later call. RegisterSubscription lets failures reach its caller and returns the subscription
 * Guid decoded from the server's reply.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Json;
using BraneLin.Apps.Common.Net.WebRequests;
using XCalendarApp.Common.CalendarPushNotifications.Dto;
using XCalendarApp.Common.Json;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.Common.CalendarPushNotifications
{
    public class NotificationServerClient
    {
        public const string HOST_URL = @"https://www.pushserver.example";

        private readonly IXPushNotifications _xPushNotifications;
        private readonly SingleWebRequest _singleWebRequest;

        /// <summary>
        /// Both dependencies are resolved from XDependencyService when the client is built, so they
        /// must be registered before any instance is created.
        /// </summary>
        public NotificationServerClient()
        {
            _xPushNotifications = XDependencyService.Get<IXPushNotifications>();
            _singleWebRequest = XDependencyService.Get<SingleWebRequest>();
        }

        private string GetServerUrl()
        {
            return HOST_URL;
        }

        /// <summary>
        /// calendarID defaults to null and goes into the payload unchanged.
        /// </summary>
        public async Task<Guid> RegisterSubscription(CancellationToken cancellationToken, byte accountType, 
            string accountID, string calendarID = null)
        {
            var notifyUri = _xPushNotifications.GetDeviceNotificationUri();
                
            // new Guid(string) throws if ApplicationID is not a valid GUID string; nothing here
            // catches it.
            var registerSubscriptionData = new RegisterSubscriptionData
            {
                AccountType = accountType,
                AccountID = accountID,
                CalendarID = calendarID,
                Device = new RegisterDeviceData
                {
                    DeviceID = new Guid(ApplicationSettings.Instance.ApplicationID),
                    ChannelUri = notifyUri,
                    NotificationServicesType = _xPushNotifications.GetNotificationServicesType()
                }
            };

            Guid subscriptionGuid = await SendSubscriptionRegistration(cancellationToken, registerSubscriptionData);

            return subscriptionGuid;
        }

        private async Task<Guid> SendSubscriptionRegistration(CancellationToken cancellationToken, RegisterSubscriptionData registerSubscriptionData)
        {
            var serverUrl = GetServerUrl();
            var url = $@"{serverUrl}/registrations/registersubscription";
            var data = JsonTextUtility.Encode(registerSubscriptionData);
            var returnData = await _singleWebRequest.Post(url, data, "application/json", cancellationToken: cancellationToken);

            // The reply body is decoded as a JSON Guid, and a decoding error reaches the caller.
            Guid subscriptionGuid = JsonTextUtility.Decode<Guid>(returnData);
            return subscriptionGuid;
        }
        
        public async Task RegisterDevice()
        {
            try
            {
                var applicationSettings = ApplicationSettings.Instance;
                var registeredUri = applicationSettings.DeviceNotificationUri;
                string notifyUri = _xPushNotifications.GetDeviceNotificationUri();

                // A null or empty URI means there is nothing to register yet; the stored URI is
                // left untouched.
                if (string.IsNullOrEmpty(notifyUri))
                {
                    return;
                }
                
                // Skips the network call when the server already has this exact URI, e.g. stored
                // "uriA" and current "uriA".
                if (registeredUri != notifyUri)
                {
                    var registerDeviceData = new RegisterDeviceData()
                    {
                        DeviceID = new Guid(ApplicationSettings.Instance.ApplicationID),
                        ChannelUri = notifyUri,
                        NotificationServicesType = _xPushNotifications.GetNotificationServicesType()
                    };

                    bool registered = await SendDeviceRegistration(registerDeviceData);
                    if (registered)
                    {
                        // Saved only after a successful post, so a failed registration leaves the
                        // old value and the next call tries again.
                        applicationSettings.DeviceNotificationUri = notifyUri;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a bad ApplicationID, is reported but not rethrown, so
                // awaiting this method never raises.
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
        }
        
        private async Task<bool> SendDeviceRegistration(RegisterDeviceData registerDeviceData)
        {
            try
            {
                var serverUrl = GetServerUrl();
                var url = $@"{serverUrl}/registrations/registerdevice";
                var data = JsonUtility.EncodeJson(registerDeviceData);
                // The response body is ignored; success only means Post finished without throwing.
                // No cancellation token is passed.
                await _singleWebRequest.Post(url, data, "application/json");
                
                return true;
            }
            catch (Exception ex)
            {
                // The failure is reported here and turned into false, so RegisterDevice's own
                // catch never sees it.
                GlobalExceptionHandler.HandleUnexpectedError(ex);
                return false;
            }
        }
    }
}
