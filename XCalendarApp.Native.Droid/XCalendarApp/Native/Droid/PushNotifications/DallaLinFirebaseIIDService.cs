/*
 * Handles Firebase instance-ID token refreshes: it starts the shared app controller, then
 * registers the device again so the new token reaches the backend. Any failure goes to the global
 * handler rather than escaping the service.
 */
using System;
using Android.App;
using Firebase.Iid;
using BraneLin.Apps.Common.ExceptionHandling;

namespace XCalendarApp.Native.Droid.PushNotifications
{
    [Service(Exported = false), IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
    public class DallaLinFirebaseIIDService : FirebaseInstanceIdService
    {
        [Obsolete]
        public override void OnTokenRefresh()
        {
            // Startup must run before RegisterDevice so the controller is ready; the string names
            // the entry point that woke the app.
            DroidAppLifeCycleController.Instance.OnStartup("DallaLinFirebaseIIDService.OnTokenRefresh()");

            try
            {
                DroidAppLifeCycleController.Instance.RegisterDevice();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
        }
    }
}
