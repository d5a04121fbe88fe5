/*
 * Converts a shared color to an Android color, lowering its alpha to a cap that RSVP state can
 * impose.
 */
using XCalendarApp.Model.Data;

using BraneLin.Apps.UI.Droid.Util;

namespace XCalendarApp.Native.Droid.Views
{
    public static class CalendarItemColorHelper
    {
        public static Android.Graphics.Color GetColor(this BraneLin.Apps.Common.Drawing.Color xColor, RsvpType rsvpStatus, byte? maxAlpha = null)
        {
            var retVal = xColor.ToPlatformColor();

            // For these RSVP states the cap is forced to 128, replacing any value the caller
            // passed.
            if ((rsvpStatus == RsvpType.Tentative) || (rsvpStatus == RsvpType.NotReplied))
                maxAlpha = 128;

            // The cap only lowers alpha. An alpha of 255 becomes 128, while an alpha of 100 stays
            // 100.
            if (maxAlpha != null && xColor.A > maxAlpha)
                retVal = retVal.WithAlpha(maxAlpha.Value);

            return retVal;
        }
    }
}
