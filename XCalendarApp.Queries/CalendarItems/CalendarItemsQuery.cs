/*
 * Requests the calendar items between two UTC day bounds, filtered by view settings and a widget
 * flag.
 */
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;

namespace XCalendarApp.Queries.CalendarItems;

public class CalendarItemsQuery : IRequest<List<ICalendarItem>>
{
	/// <summary>
	/// Unlike CalendarItemsByDateRangeQuery, every argument is required and ViewSettings has no
	/// null default.
	/// </summary>
	public CalendarItemsQuery(
		UtcDateTime dayStartDate, 
		UtcDateTime dayEndDate,
		ViewSettings viewSettings,
		bool widgetFilter)
	{
		DayStartDate = dayStartDate;
		DayEndDate = dayEndDate;
		ViewSettings = viewSettings;
		WidgetFilter = widgetFilter;
	}
	
	public UtcDateTime DayStartDate { get; }
	public UtcDateTime DayEndDate { get; }
	public ViewSettings ViewSettings { get; }
	public bool WidgetFilter { get; }
}
