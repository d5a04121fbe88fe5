/*
 * Builds a solid-color background whose corners are rounded only where the CornerDef flags ask. It
 * is wrapped in an always-white ripple for touch feedback.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using PrideTia.Apps.Native.Droid.Util;
using XCalendarApp.Native.Droid.Util;
using System.Collections.Concurrent;

namespace XCalendarApp.Native.Droid.Views
{
    public static class CornerBackground
    {
        private static ConcurrentDictionary<(int cornerRadius, int color), Drawable> cachedDrawables = new ConcurrentDictionary<(int cornerRadius, int color), Drawable>();

        /// <summary>
        /// An empty state set matches every state, so the ripple color is white regardless of
        /// state.
        /// </summary>
        private static Android.Content.Res.ColorStateList pressedState = new Android.Content.Res.ColorStateList(new[] { new int[] { } }, new[] { (int)Color.White });

        public static Drawable GetBackground(
            Color color,
            CornerDef cornerDef)
        {
            var platformDrawable = new PaintDrawable(color);

            // The paint drawable stays the same object inside the single-layer LayerDrawable, so
            // the radii set below still take effect after wrapping.
            var layers = new Drawable[] { platformDrawable };
            var layerDrawable = new LayerDrawable(layers);
            
            // Each flag present rounds that corner with AppointmentCornerRadius and each absent
            // one leaves it square. For example, TopLeft|TopRight rounds only the top edge.
            platformDrawable.SetCornerRadii(
                (cornerDef & CornerDef.TopLeft) != 0 ? LayoutManager.AppointmentCornerRadius : 0,
                (cornerDef & CornerDef.TopRight) != 0 ? LayoutManager.AppointmentCornerRadius : 0,
                (cornerDef & CornerDef.BottomRight) != 0 ? LayoutManager.AppointmentCornerRadius : 0,
                (cornerDef & CornerDef.BottomLeft) != 0 ? LayoutManager.AppointmentCornerRadius : 0
                );

            var drawable = new RippleDrawable(
                pressedState, layerDrawable, null);

            return drawable;
        }
    }
}
