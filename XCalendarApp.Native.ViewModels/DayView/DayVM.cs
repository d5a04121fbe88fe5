/*
 * One day page of the day view. It holds the day's labels and the whole-day and hourly items that
 * DaysVM fills in. Its handlers navigate to the month or week view, open a new appointment, or
 * pass a dropped item's id to the drag-and-drop option picker.
 */
using System.Collections.Generic;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model.Updates;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Main;
using XCalendarApp.Native.ViewModels.Themes;
using XCalendarApp.Native.ViewModels.Views;
using XCalendarApp.Native.ViewModels.Views.AppointmentView;
using XCalendarApp.Native.ViewModels.Views.ContentView;
using XCalendarApp.Native.ViewModels.Views.DayView;

namespace XCalendarApp.Native.ViewModels.DayView
{
    public class DayVM : ContentViewPageBase
    {
		public override AppDate Date => DayDate;
		public string DayName { get; set; }
		public string MonthName { get; set; }
		public string WeekNumber { get; set; }
		public AppDate DayDate { get; set; }
		public bool IsToday { get; set; }
		public static string[] Hours { get { return HoursVM.Hours; } }
		private List<DayViewCalendarItemVM> wholeDayCalendarItems = new List<DayViewCalendarItemVM>();
		public List<DayViewCalendarItemVM> WholeDayCalendarItems
		{
			get { return wholeDayCalendarItems; }
			set { SetProperty(ref wholeDayCalendarItems, value); }
		}

		private List<DayViewCalendarItemVM> calendarItems = new List<DayViewCalendarItemVM>();
		public List<DayViewCalendarItemVM> HourCalendarItems
		{
			get { return calendarItems; }
			set { SetProperty(ref calendarItems, value); }
		}
		/// <summary>
		/// DaysVM sets this only on today's page; on other days it is null.
		/// </summary>
		public TimeTickerVM TimeTickerVM { get; set; }



		/// <summary>
		/// Header taps switch MainVM to the month or week view for this page's date.
		/// </summary>
		public void OnClickSubTitleCommand()
		{
			MainVM.Instance.NavigateToView(ContentViewType.Month, Date);
		}
		public void OnClickDayHeaderCommand()
		{
			MainVM.Instance.NavigateToView(ContentViewType.Week, Date);
		}

		/// <summary>
		/// Opens a new appointment at the start of this date, passing true where the hour handler
		/// passes false.
		/// </summary>
		public void OnClickWholeDayCommand()
		{
			new CalendarItemVMBuilder().ShowNewAppointment(true, Date.ToAppDateTime());
		}

		/// <summary>
		/// The hour is added to midnight of this date, so hour 14 gives 14:00.
		/// </summary>
		public void OnClickHourCommand(int hour)
		{
			new CalendarItemVMBuilder().ShowNewAppointment(false, Date.ToAppDateTime().AddHours(hour));
		}


		public static XColor HeaderTextColor
		{
			get
			{
				return ThemeController.Instance.GetHeaderTextXColor();
			}
		}
		public static XColor ChromeTextColor
		{
			get
			{
				return ThemeController.Instance.GetChromeTextColor();
			}
		}

		/// <summary>
		/// Both drop handlers pass the dragged item's model id and a close callback to
		/// DragAndDropOptionPickerVM along with this date; the hour handler also passes the hour
		/// slot.
		/// </summary>
		public void OnDropWholeDayCommand(string modelId, System.Action onCloseAction)
		{
			DragAndDropOptionPickerVM.HandleDropOnWholeDay(modelId, onCloseAction, Date);
		}

		public void OnDropHourCommand(string modelId, System.Action onCloseAction, int hour)
		{
			DragAndDropOptionPickerVM.HandleDropOnHour(modelId, onCloseAction, Date, hour);
		}
	}
}
