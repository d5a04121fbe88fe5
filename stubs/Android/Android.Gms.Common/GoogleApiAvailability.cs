// Stands in for Google Play services' availability check (host hook: GoogleApiAvailability.Instance.Status).
using Android.Content;

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
        public const int ServiceMissing = 1;
    }

    public sealed class GoogleApiAvailability : Java.Lang.Object
    {
        private GoogleApiAvailability() { }

        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        public int Status { get; set; } = ConnectionResult.Success;

        /// <summary>
        /// Ignores the device; returns the settable Status.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Context context) => Status;

        public string GetErrorString(int errorCode) => errorCode switch
        {
            ConnectionResult.Success => "SUCCESS",
            ConnectionResult.ServiceMissing => "SERVICE_MISSING",
            _ => "UNKNOWN_ERROR_CODE(" + errorCode + ")"
        };
    }
}
