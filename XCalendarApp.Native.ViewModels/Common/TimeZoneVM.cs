/*
 * Wraps a time zone for a picker list. Its title is the Windows time-zone ID and its subtitle is
 * the description. On selection it passes itself to the callback given at construction and then
 * closes the current dialog.
 */
using System;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Native.XGui;

namespace XCalendarApp.Native.ViewModels.Common
{
    public class TimeZoneVM
    {
        Action<TimeZoneVM> onSelect;

        public XTimeZone TimeZone { get; private set; }

        public string Title
        {
            get
            {
                return TimeZone.WindowsTimeZoneId;
            }
        }

        public string SubTitle
        {
            get
            {
                return TimeZone.Description;
            }
        }

        public TimeZoneVM(XTimeZone timeZone, Action<TimeZoneVM> onSelect)
        {
            TimeZone = timeZone;
            this.onSelect = onSelect;
        }

        /// <summary>
        /// The callback runs before the dialog closes, and a null callback is skipped, so the
        /// dialog still closes.
        /// </summary>
        public void OnSelectCommand()
        {
            onSelect?.Invoke(this);
            XDependencyService.Get<IXNavigationManager>().CloseDialog();
        }
    }
}
