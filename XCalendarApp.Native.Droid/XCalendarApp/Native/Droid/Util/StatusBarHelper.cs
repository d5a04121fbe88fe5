/*
 * Look up the platform's status_bar_height dimension through the main activity's resources and
 * return it in pixels, or 0 when the resource is not found (id 0).
 */
using XCalendarApp.Native.Droid.Views.Main;

namespace XCalendarApp.Native.Droid.Util
{
    public class StatusBarHelper
    {
        public static int GetStatusBarHeight()
        {
            int result = 0;
            int resourceId = MainActivity.Instance.Resources.GetIdentifier("status_bar_height", "dimen", "android");

            if (resourceId > 0)
            {
                result = MainActivity.Instance.Resources.GetDimensionPixelSize(resourceId);
            }
            return result;
        }
    }
}
