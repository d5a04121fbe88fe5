/*
 * Pick between the current and the older Android API for starting a drag, setting text appearance,
 * setting a background and looking up drawables and colors. The choice is made from the device's
 * SDK level at run time, so callers make one call on every version.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace PrideTia.Apps.Native.Droid.Util
{
    public static class DeprecatedExtensions
    {
        public static bool StartDragAndDropExt(this View view, ClipData data, View.DragShadowBuilder shadowbuilder, Java.Lang.Object myLocalState, int flags)
        {
            // StartDragAndDrop exists from API 24 (Nougat); older devices use StartDrag with the
            // same arguments.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
            {
                return view.StartDragAndDrop(data, shadowbuilder, myLocalState, flags);
            }
            else
            {
                return view.StartDrag(data, shadowbuilder, myLocalState, flags);
            }

        }

        public static void SetTextAppearanceExt(this TextView textView, Context context, int resid)
        {
            // Below API 23 the overload that takes a context is needed; from API 23 the
            // one-argument overload applies.
            if (Build.VERSION.SdkInt < BuildVersionCodes.M)
            {
                textView.SetTextAppearance(context, resid);
            }
            else
            {
                textView.SetTextAppearance(resid);
            }
        }

        public static void SetBackgroundDrawableExt(this View view, Drawable background)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean)
            {
                // Assigning Background maps to setBackground, which is available from API 16.
                view.Background = background;
            }
            else
            {
                view.SetBackgroundDrawable(background);
            }
        }

        public static Drawable GetDrawableExt(this Resources resources, int id)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                // The theme argument is null, so the drawable is resolved without a theme.
                return resources.GetDrawable(id, null);
            }
            else
            {
                return resources.GetDrawable(id);
            }

        }

        public static Color GetColorExt(this Resources resources, int id)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
            {
                // From API 23, GetColor takes a theme; passing null resolves the color without
                // one.
                return resources.GetColor(id, null);
            }
            else
            {
                return resources.GetColor(id);
            }
        }
    }
}
