/*
 * Requests the calendar items between two AppDate days, with optional view settings and a widget
 * flag.
 */
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;

namespace XCalendarApp.Queries.CalendarItems;

public class CalendarItemsByDateRangeQuery(
  AppDate rangeDayStartDate, 
  AppDate rangeDayEndDate, 
  ViewSettings? viewSettings = null,
  bool widgetFilter = false)
  : IRequest<List<ICalendarItem>>
{
  public AppDate RangeDayStartDate { get; } = rangeDayStartDate;
  public AppDate RangeDayEndDate { get; } = rangeDayEndDate;
  /// <summary>
  /// Null when the constructor call omits it; WidgetFilter likewise defaults to false.
  /// </summary>
  public ViewSettings? ViewSettings { get; } = viewSettings;
  public bool WidgetFilter { get; } = widgetFilter;
}
