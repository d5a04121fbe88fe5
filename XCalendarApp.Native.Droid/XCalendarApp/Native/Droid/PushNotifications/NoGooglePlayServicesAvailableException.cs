/*
 * Thrown by XPushNotifications when Google Play services cannot be used.
 */
using System;

namespace XCalendarApp.Native.Droid.PushNotifications
{
    public class NoGooglePlayServicesAvailableException : Exception
    {
        public NoGooglePlayServicesAvailableException(string msg) : base(msg)
        {
        }
    }
}
