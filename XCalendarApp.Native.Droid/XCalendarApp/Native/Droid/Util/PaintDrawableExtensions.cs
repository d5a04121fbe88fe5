/*
 * Set a PaintDrawable's corner radii with one value for each corner, in clockwise order from the
 * top left.
 */
using Android.Graphics.Drawables;

namespace XCalendarApp.Native.Droid.Util
{
    public static class PaintDrawableExtensions
    {
        public static void SetCornerRadii(this PaintDrawable drawable,
            float topLeft,
            float topRight,
            float bottomRight,
            float bottomLeft)
        {
            // Each corner takes an x and a y radius, so (8, 8, 0, 0) fills {8,8,8,8,0,0,0,0} and
            // rounds only the top corners.
            var arr = new float[8] {
                    topLeft,
                    topLeft,
                    topRight,
                    topRight,
                    bottomRight,
                    bottomRight,
                    bottomLeft,
                    bottomLeft
                };

            drawable.SetCornerRadii(arr);
        }
    }
}
