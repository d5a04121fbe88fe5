/*
 * Turns colors from shared code and from the current Android theme into Android.Graphics.Color
 * values. Hex strings are parsed once and then served from a cache. Theme colors are looked up
 * through the main activity, which is fetched from the dependency service on each call, so those
 * methods need that activity to exist. The alpha helpers build a new color from the same RGB with
 * a fixed opacity.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using AndroidX.Core.Content;
using System;
using System.Collections.Concurrent;
using System.Globalization;
using XCalendarApp.Common.Colors;
using BraneLin.Apps.Common.DependencyServices;

namespace PrideTia.Apps.Native.Droid.Util
{
    public class ColorHelper
    {
        #region Constants
        /// <summary>
        /// Opaque color: the three-argument constructor sets alpha to 255.
        /// </summary>
        public static readonly Color DallaLinBlue = new Color(39, 117, 236);
        #endregion Constants

        #region Variables
        /// <summary>
        /// Cache of parsed colors keyed by their hex text; being concurrent, it lets several
        /// threads add entries.
        /// </summary>
        private static ConcurrentDictionary<string, Color> colors = new ConcurrentDictionary<string, Color>();
        #endregion Variables

        #region Methods
        public static Color ConvertColorString(XColor color)
        {
            // The text is parsed as a 32-bit ARGB bit pattern, so "FF2775EC" gives alpha 0xFF,
            // while six digits such as "2775EC" leave alpha at 0. A leading '#' makes int.Parse
            // throw, and a failed parse caches nothing.
            return colors.GetOrAdd(color.Value, hexString => new Color(int.Parse(hexString, NumberStyles.HexNumber)));
        }
        public static Color SetAlpha(Color color, byte alpha)
        {
            return new Color(color.R, color.G, color.B, alpha);
        }
        public static Color GetSecondaryTextColor(Color color)
        {
            // 204 of 255 is 80% opacity.
            return SetAlpha(color, 204);
        }
        public static Color GetSelectionBackgroundColor()
        {
            // 102 of 255 keeps the accent color at 40% opacity.
            return SetAlpha(XDependencyService.Get<IMainActivityAccessor>().MainActivity.Resources.GetColorExt(Resource.Color.colorAccent), 102);
        }
        public static Color GetThemeBackgroundColor()
        {
            return GetSingleColor(Android.Resource.Attribute.ColorBackground);
        }
        public static Color GetPrimaryTextColor()
        {
            return GetResourceColor(Android.Resource.Attribute.TextColorPrimary);
        }
        public static Color GetSecondaryTextColor()
        {
            return GetResourceColor(Android.Resource.Attribute.TextColorSecondary);
        }
        public static Color GetTertiaryTextColor()
        {
            return GetResourceColor(Android.Resource.Attribute.TextColorTertiary);
        }

        private static Color GetSingleColor(int resId)
        {
            var typedValue = new TypedValue();
            XDependencyService.Get<IMainActivityAccessor>().MainActivity.Theme.ResolveAttribute(resId, typedValue, true);
            // Uses Data, the literal color value, which fits attributes that resolve directly to a
            // color.
            return new Color(typedValue.Data);
        }

        private static Color GetResourceColor(int resId)
        {
            var typedValue = new TypedValue();
            XDependencyService.Get<IMainActivityAccessor>().MainActivity.Theme.ResolveAttribute(resId, typedValue, true);
            // Uses the resolved ResourceId instead, which fits attributes that point to a color
            // resource; ContextCompat.GetColor reads that resource in the activity's context.
            return new Color(ContextCompat.GetColor(XDependencyService.Get<IMainActivityAccessor>().MainActivity, typedValue.ResourceId));
        }
        #endregion Methods
    }
}
