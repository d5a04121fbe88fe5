using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Colors;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.DayView;
using XCalendarApp.Native.ViewModels.Main;
using XCalendarApp.Native.ViewModels.Themes;
using XCalendarApp.Native.ViewModels.Views.AppointmentView;
using XCalendarApp.Native.ViewModels.Views.DayDescriptions;
using XCalendarApp.Native.ViewModels.Views.DayView;
using XCalendarApp.Native.ViewModels.Views.WeekView.Settings;

namespace XCalendarApp.Native.ViewModels.Views.WeekView
{
    /// <summary>
    /// View model for one day column in the week view: its date, header text and the hourly items
    /// drawn in that column.
    /// </summary>
    public class WeekDayVM : BindableBase
    {
        public AppDate Date { get; set; } 
        public DayOfWeek Weekday { get; set; }
        public string Name { get; set; } 
        /// <summary>
        /// Zero-based column of this day in the week grid.
        /// </summary>
        public int Column { get; set; } 
        public bool IsToday { get; set; }
        private List<DayViewCalendarItemVM> calendarItems = new List<DayViewCalendarItemVM>(); 
        /// <summary>
        /// Replaced as a whole list through SetProperty so bindings are notified; adding to the
        /// current list raises no change notification.
        /// </summary>
        public List<DayViewCalendarItemVM> HourCalendarItems 
        { 
            get
            {
                return calendarItems;
            }
            set
            {
                SetProperty(ref calendarItems, value);
            }
        }
        public TimeTickerVM TimeTickerVM { get; set; }

        /// <summary>
        /// Custom command that fires when the day header is clicked. This command allows the user to access the dates 
        /// calendar from the current day view render.
        /// 
        /// There are no default calls made in this command.
        /// </summary>
        public void OnClickDayHeaderCommand()
        {
            MainVM.Instance.NavigateToView(ContentViewType.Day, Date);
        }
        
        /// <summary>
        /// Custom command that fires when the whole day area is clicked. This command opens a new
        /// whole day appointment for the date.
        ///
        /// There are no default calls made in this command.
        /// </summary>
        public void OnClickWholeDayCommand()
        {
            // Passing true opens the new appointment as an all-day event starting at midnight of
            // this date.
            new CalendarItemVMBuilder().ShowNewAppointment(true, Date.ToAppDateTime());
        }

        /// <summary>
        /// Custom command that fires when the hour is clicked. This command opens a new appointment
        /// starting at the clicked hour of the date.
        /// 
        /// There are no default calls made in this command.
        /// </summary>
        public void OnClickHourCommand(int hour)
        {
            // Hour is added to midnight of the date, so 9 gives a 09:00 start; passing false makes
            // it a timed appointment.
            new CalendarItemVMBuilder().ShowNewAppointment(false, Date.ToAppDateTime().AddHours(hour)); 
        }

        /// <summary>
        /// Gets the day header text color.
        /// </summary>
        public XColor DayHeaderTextColor
        {
            get
            {
                // Today's header uses the theme signal color, every other day the normal chrome
                // text color.
                if (IsToday)
                {
                    return ThemeController.Instance.SignalColor;
                }
                return ThemeController.Instance.GetChromeTextColor();
            }
        } 

        /// <summary>
        /// Custom command to show the drag and drop options when whole day is clicked after dragging an event.  
        /// </summary>
        public void OnDropWholeDayCommand(string modelId, Action onCloseAction)
        {
            // The drop only hands the dragged item's model id to the option picker, which decides
            // what happens; onCloseAction is passed through for when the picker closes.
            DragAndDropOptionPickerVM.HandleDropOnWholeDay(modelId, onCloseAction, Date);
        }

        /// <summary>
        /// Custom command to set the dropping of hourly events.  
        /// </summary>
        public void OnDropHourCommand(string modelId, Action onCloseAction, int hour)
        {
            // Same as the whole-day drop, but the hour gives the target start time within this
            // date.
            DragAndDropOptionPickerVM.HandleDropOnHour(modelId, onCloseAction, Date, hour);
        }
    }
}
