/*
 * Holds three pixel sizes, computed once at type initialization by PixelHelper.DipToPixels from
 * the dip values 10, 4 and 1, and shared as static read-only fields.
 */
using PrideTia.Apps.Native.Droid.Util;

namespace PrideTia.Apps.Native.Droid
{
    public class LayoutManagerBase
    {
        public static readonly int FieldPaddingEnabled = PixelHelper.DipToPixels(10);
        public static readonly int FieldPaddingDisabled = PixelHelper.DipToPixels(4);
        public static readonly int Size1dp = PixelHelper.DipToPixels(1);
    }
}
