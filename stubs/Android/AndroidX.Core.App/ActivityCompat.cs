// Stands in for AndroidX Core's ActivityCompat: RequestPermissions records the request for the host, which plays the
// user's answer (host hook ActivityCompat.PermissionRequests; a granted permission goes into
// PackageManager.GrantedPermissions).
using Android.App;

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        /// <summary>Host hook: the permission requests made, in order (activity, permissions, request code).</summary>
        public static List<(Activity Activity, string[] Permissions, int RequestCode)> PermissionRequests { get; } = new List<(Activity, string[], int)>();

        public static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            lock (PermissionRequests) PermissionRequests.Add((activity, permissions, requestCode));
        }
    }
}
