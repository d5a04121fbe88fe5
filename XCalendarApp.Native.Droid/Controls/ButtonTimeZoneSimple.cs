using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using XCalendarApp.Native.Droid.Controls;
using XCalendarApp.ViewModels.Common;

namespace Controls
{
    /// <summary>
    /// Picker button that shows the name of a time zone. It opens nothing itself: the owner
    /// handles Click and sets TimeZone with the chosen zone.
    /// </summary>
    public class ButtonTimeZoneSimple : ButtonPickerBase
    {
        private TimeZoneVM timeZone;

        public ButtonTimeZoneSimple(Context context) : base(context)
        {
        }

        public ButtonTimeZoneSimple(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public ButtonTimeZoneSimple(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public ButtonTimeZoneSimple(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public TimeZoneVM TimeZone
        {
            get
            {
                return timeZone;
            }
            set
            {
                timeZone = value;
                // The same text as the zone's line in the time zone dialog.
                Text = value.Title;
            }
        }
    }
}
