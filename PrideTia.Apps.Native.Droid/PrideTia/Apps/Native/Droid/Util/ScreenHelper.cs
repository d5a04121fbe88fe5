/*
 * Read the display's width and height in pixels from the application context's display metrics and
 * return them as a small value struct.
 */
using Android.App;
using Android.OS;
using Android.Util;

namespace PrideTia.Apps.Native.Droid.Util
{
    public static class ScreenHelper
    {

        public static Area GetScreenSize()
        {
            var metrics = Application.Context.Resources.DisplayMetrics;
            return new Area { HeightInPixels = metrics.HeightPixels, WidthInPixels = metrics.WidthPixels };
        }

        public struct Area
        {
            public int WidthInPixels;
            public int HeightInPixels;
        }
    }
}
