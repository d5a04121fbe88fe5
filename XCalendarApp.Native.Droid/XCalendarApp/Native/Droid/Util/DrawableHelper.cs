/*
 * Load a drawable resource, wrap it for compatible tinting and tint it with the given color,
 * returning the wrapped drawable rather than the original.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics.Drawable;

namespace XCalendarApp.Native.Droid.Util
{
    public static class DrawableHelper
    {
        public static Drawable GetColorDrawable(this Context context, int resId, Color color)
        {
            Drawable drawable = DrawableCompat.Wrap(ContextCompat.GetDrawable(context, resId));
            DrawableCompat.SetTint(drawable, color.ToArgb());
            return drawable;
        }
    }
}
