/*
 * Receives Firebase data messages and turns each one into a background calendar sync. It starts
 * the shared app controller first, reads two optional provider ids from the message's data
 * payload, and passes them to the controller's background sync. Errors are reported to the global
 * handler instead of escaping the messaging callback.
 */
using System;
using Android.App;
using Firebase.Messaging;
using BraneLin.Apps.Common.ExceptionHandling;

namespace XCalendarApp.Native.Droid.PushNotifications
{
    [Service(Exported = false), IntentFilter(new[] { "com.google.firebase.MESSAGING_EVENT" })]
    public class DallaLinFirebaseMessagingService : FirebaseMessagingService
    {
        private const string AccountProviderIdKey = "account_provider_id";
        private const string CalendarProviderIdKey = "calendar_provider_id";
        public override void OnMessageReceived(RemoteMessage message)
        {
            DroidAppLifeCycleController.Instance.OnStartup("DallaLinFirebaseMessagingService.OnMessageReceived()");

            try
            {
                // Both keys are optional, so a message lacking either one still triggers a sync,
                // with null for that id.
                string accountProviderId = null;
                string calendarProviderId = null;
                if (message.Data.ContainsKey(AccountProviderIdKey))
                {
                    accountProviderId = message.Data[AccountProviderIdKey];
                }
                if (message.Data.ContainsKey(CalendarProviderIdKey))
                {
                    calendarProviderId = message.Data[CalendarProviderIdKey];
                }

                // Each id may be null here; the controller receives exactly what the payload held.
                DroidAppLifeCycleController.Instance.RunSyncInBackgroundNoWait(accountProviderId, calendarProviderId);
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
        }
    }
}
