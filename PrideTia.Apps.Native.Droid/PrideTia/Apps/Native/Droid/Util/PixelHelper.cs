using Android.App;
using Android.OS;

namespace PrideTia.Apps.Native.Droid.Util
{
    public static class PixelHelper
    {

        /// <summary>
        /// Read once at type load, so later density changes are not picked up.
        /// </summary>
        private static float scale = Application.Context.Resources.DisplayMetrics.Density;

        public static int DipToPixels(this int dip)
        {
            // Converts dp units to pixel accounting for device density
            return (int)(dip * scale + 0.5f);

        }

        public static int PixelsToDip(float pixels)
        {
            //Converts pixel to press independent
            return (int)((pixels - 0.5f) / scale);
        }
    }
}
