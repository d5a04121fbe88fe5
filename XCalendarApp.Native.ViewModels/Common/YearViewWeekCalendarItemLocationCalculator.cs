using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.ExceptionHandling;

namespace XCalendarApp.Native.ViewModels.Common
{
	/// <summary>
	/// Year-view variant without a per-day count: only row 0 holds real spans and later items are
	/// squeezed into it where possible.
	/// </summary>
	public class YearViewWeekCalendarItemLocationCalculator
	{
		public void Calculate(List<IWeekCalendarItemLocation> inputCalendarItems, AppDate weekStartDate, AppDate weekEndDate)
		{
			List<IWeekCalendarItemLocation> calendarItems = new List<IWeekCalendarItemLocation>();
			inputCalendarItems = inputCalendarItems.OrderBy(a => a.AppStartDateTime).ThenByDescending(a => a.AppEndDateTime).ThenBy(a => a.UniqueModelID.ID).ToList();
			foreach (IWeekCalendarItemLocation inputCalendarItem in inputCalendarItems)
			{
				/* StartDay = het aantal dagen tussen begindatum van het gekozen bereik en de dag dat het item start.
				 * Is de dag kleiner dan nul, dan begint de afspraak voor het weekbereik. Dan is het dus de eerste dag (vanaf links) van het weekbereik */
				AppDate calendarItemStartDate = inputCalendarItem.AppStartDateTime.ToAppDate();

				/* numberOfDays = aantal dagen van de afspraak */
				AppDate calendarItemEndDate;
				if (inputCalendarItem.AppEndDateTime > inputCalendarItem.AppEndDateTime.Date)
				{
					//Add extra day because end time is late in next day! (e.g. 20:00)
					calendarItemEndDate = inputCalendarItem.AppEndDateTime.ToAppDate().AddDays(1);
				}
				else
				{
					calendarItemEndDate = inputCalendarItem.AppEndDateTime.ToAppDate();
				}

				//Item start before window, use window startdate
				if (calendarItemStartDate < weekStartDate)
				{
					calendarItemStartDate = weekStartDate;
				}

				int startDay = (calendarItemStartDate - weekStartDate).Days;
				int numberOfDays = (calendarItemEndDate - calendarItemStartDate).Days;

				// Zero-day items still take one column; unlike the week view, spans are not cut at
				// the end of the week.
				if (numberOfDays == 0) numberOfDays = 1;

				//we hebben nu de startDay en de numberofdays						
				short row = 0;
				// rows = appointment groups in calendarItems
				//check if place found
				//this way you also get the start column
				while (IsRowTaken(calendarItems, row, ref startDay, ref numberOfDays))
				{
					row++;
				}

				inputCalendarItem.Row = row;
				inputCalendarItem.StartDay = (short)startDay;
				inputCalendarItem.NumberOfDays = (short)numberOfDays;
				calendarItems.Add(inputCalendarItem);
			}
		}

		/// <summary>
		/// May change startDay and numberOfDays through ref, so the position saved by Calculate is
		/// the one set here.
		/// </summary>
		private bool IsRowTaken(List<IWeekCalendarItemLocation> calendarItems, int row, ref int startDay, ref int numberOfDays)
		{
			if (row > 0)
			{
				// Any item that does not fit in row 0 is collapsed to a single day in column 1 of
				// row 1.
				startDay = 1;
				numberOfDays = 1;
				return false;
			}

			var lastItemOnLineRow = calendarItems.Where(a => a.Row == row).LastOrDefault();

			int existingStopDay = 0;

			if (lastItemOnLineRow != null)
			{
				existingStopDay = lastItemOnLineRow.StartDay + lastItemOnLineRow.NumberOfDays;
			}

			// stopDay is the last day covered inclusively, e.g. startDay 2 with 3 days gives 4.
			int stopDay = startDay + (numberOfDays - 1);

			// The item fits in row 0 when it reaches at least as far as the existing bars; its
			// start is then pushed to where they end, e.g. existing end 3, start 1 to stop 4
			// becomes start 3, 2 days.
			if (stopDay >= existingStopDay)
			{
				//item has the same timespan as existing item,
				//Make sure this new item does not start before the ending of the existing item
				if (startDay < existingStopDay)
				{
					startDay = existingStopDay;
				}

				numberOfDays = (stopDay - startDay) + 1;
				return false;
			}
			else
			{
				return true;
			}
		}
	}
}
