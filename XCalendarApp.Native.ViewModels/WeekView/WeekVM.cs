/*
 * Holds the display state of one week page: its first day, seven day columns, header texts, the
 * whole-day items and an optional time ticker. WeeksVM creates these pages and fills them in, and
 * a page's Date is its first day.
 */
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Main;
using XCalendarApp.Native.ViewModels.Themes;
using XCalendarApp.Native.ViewModels.Views.ContentView;
using XCalendarApp.Native.ViewModels.Views.DayView;
using XCalendarApp.Native.ViewModels.Views.WeekView;
using XCalendarApp.Native.XGui;

namespace XCalendarApp.Native.ViewModels.WeekView
{
	public class WeekVM : ContentViewPageBase
	{
		#region Constructors

		public WeekVM()
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// Filled with seven WeekDayVM entries by the page creator; as a plain field, replacing it
		/// raises no change notification.
		/// </summary>
		public List<WeekDayVM> Days = new List<WeekDayVM>();

		public override AppDate Date
		{
			get
			{
				return FirstDayOfWeek;
			}
		}

		public AppDate FirstDayOfWeek { get; set; }

		public string WeekName { get; set; }
		public string WeekNumber { get; set; }

		public static string[] Hours
		{
			get
			{
				return HoursVM.Hours;
			}
		}

		List<WeekViewWholeDayCalendarItemVM> wholeDayCalendarItems = new List<WeekViewWholeDayCalendarItemVM>();
		public List<WeekViewWholeDayCalendarItemVM> WholeDayCalendarItems
		{
			get
			{
				return wholeDayCalendarItems;
			}
			set
			{
				SetProperty(ref wholeDayCalendarItems, value, "WholeDayCalendarItems");
			}
		}

		public static int CalculateWholeDayRowCount(List<WeekViewWholeDayCalendarItemVM> items)
		{
			// Returns the highest Row plus one, plus one more: rows 0 and 2 give 4, and an empty
			// list gives 1 because Max over nullable values yields null there.
			return items.Max((i) => { return (int?)(i.Row + 1); }).GetValueOrDefault() + 1;
		}

		public TimeTickerVM TimeTickerVM { get; set; }

		#endregion

		#region Commands

		public void OnTitleClickCommand()
		{
			MainVM.Instance.NavigateToView(ContentViewType.Month);
		}

		#endregion

		#region Colors
		public static XColor HeaderTextColor { get { return ThemeController.Instance.GetHeaderTextXColor(); } }
		#endregion
	}
}
