/*
 * Supplies the device's push registration data, backed by Firebase, and refuses to give a token
 * unless Google Play services report success.
 */
using Android.App;
using XCalendarApp.Common.CalendarPushNotifications;
using Firebase.Iid;
using Android.Gms.Common;

namespace XCalendarApp.Native.Droid.PushNotifications
{
    public class XPushNotifications : IXPushNotifications
    {
        public byte GetNotificationServicesType()
        {
            return 1;
        }

        public string GetDeviceNotificationUri()
        {
            // The check runs before reading the token, so callers get a descriptive exception
            // instead of a token from an unusable service.
            CheckPlayServicesAvailable();

            return FirebaseInstanceId.Instance.Token;
        }

        public void CheckPlayServicesAvailable()
        {
            var result = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(Application.Context);

            if (result != ConnectionResult.Success)
            {
                // The message includes the Play services error text for the returned result code.
                throw new NoGooglePlayServicesAvailableException("Error in CheckPlayServicesAvailable(): " + GoogleApiAvailability.Instance.GetErrorString(result));
            }
        }
    }
}
