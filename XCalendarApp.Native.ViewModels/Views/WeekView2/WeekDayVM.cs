/*
 * Describes one day slot of a week page: its date, display name, position and item list. Its
 * commands open a new all-day appointment on this date or pass a dropped item to the drag-and-drop
 * picker together with this date.
 */
using System;
using System.Collections.Generic;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Colors;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Themes;
using XCalendarApp.Native.ViewModels.Views.AppointmentView;

namespace XCalendarApp.Native.ViewModels.Views.WeekView2
{
    public class WeekDayVM : BindableBase
    {
        public AppDate Date { get; set; } 
        public DayOfWeek Weekday { get; set; }
        public string Name { get; set; } 
        /// <summary>
        /// WeeksVM sets this to the day's offset from the week's first day, 0 to 6.
        /// </summary>
        public int ScreenIndex { get; set; } 
        public bool IsToday { get; set; }

        private List<WeekDayCalendarItemVM> calendarItems = new List<WeekDayCalendarItemVM>();
        public List<WeekDayCalendarItemVM> CalendarItems
        {
            get
            {
                return calendarItems;
            }
            set
            {
                // WeeksVM replaces the whole list after loading items, which raises the change
                // notification through SetProperty.
                SetProperty(ref calendarItems, value);
            }
        }

        public void OnClickDayTitleCommand()
        {
            new CalendarItemVMBuilder().ShowNewAppointment(true, Date.ToAppDateTime());
        }
        
        /// <summary>
        /// Does the same as clicking the title: it opens a new all-day appointment on this date.
        /// </summary>
        public void OnClickDayCommand()
        {
            new CalendarItemVMBuilder().ShowNewAppointment(true, Date.ToAppDateTime());
        }

        public void OnDropDayCommand(string modelId, Action onCloseAction)
        {
            DragAndDropOptionPickerVM.HandleDropOnWholeDay(modelId, onCloseAction, Date);
        }

        public XColor DayHeaderTextColor
        {
            get
            {
                if (IsToday)
                {
                    return ThemeController.Instance.SignalColor;
                }
                return ThemeController.Instance.GetChromeTextColor();
            }
        } 

        /// <summary>
        /// Static and marked new, so it hides a base member of the same name instead of overriding
        /// it.
        /// </summary>
        public static new XColor ChromeTransparentBackgroundColor => ThemeController.Instance.ChromeTransparentBackgroundColor;
    }
}
