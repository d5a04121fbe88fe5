using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.ExceptionHandling;

namespace XCalendarApp.Native.ViewModels.Common
{
	/// <summary>
	/// Lays out a week's appointments as bars: each item gets a column (StartDay 0..6), a span in
	/// days, and the lowest row whose last bar has already ended.
	/// </summary>
	public class WeekCalendarItemLocationCalculator
	{
		public void Calculate(List<IWeekCalendarItemLocation> inputCalendarItems, AppDate weekStartDate, AppDate weekEndDate, out int[] totalAppointmentList)
		{
			List<IWeekCalendarItemLocation> calendarItems = new List<IWeekCalendarItemLocation>();
			// Sorting by start, then longest first, then ID keeps the layout stable and puts long
			// bars in the lower rows; IsRowTaken relies on start order.
			inputCalendarItems = inputCalendarItems.OrderBy(a => a.AppStartDateTime).ThenByDescending(a => a.AppEndDateTime).ThenBy(a => a.UniqueModelID.ID).ToList();
			foreach (IWeekCalendarItemLocation inputCalendarItem in inputCalendarItems)
			{
				/* StartDay = het aantal dagen tussen begindatum van het gekozen bereik en de dag dat het item start.
				 * Is de dag kleiner dan nul, dan begint de afspraak voor het weekbereik. Dan is het dus de eerste dag (vanaf links) van het weekbereik */
				AppDate calendarItemStartDate = inputCalendarItem.AppStartDateTime.ToAppDate();

				/* numberOfDays = aantal dagen van de afspraak */
				AppDate calendarItemEndDate;
				// An end with a time of day past midnight counts its whole day, so an item ending
				// Tuesday 20:00 covers Tuesday; one ending exactly at 00:00 does not.
				if (inputCalendarItem.AppEndDateTime > inputCalendarItem.AppEndDateTime.Date) {
					//Add extra day because end time is late in next day! (e.g. 20:00)
					calendarItemEndDate = inputCalendarItem.AppEndDateTime.ToAppDate().AddDays(1);
				} else {
					calendarItemEndDate = inputCalendarItem.AppEndDateTime.ToAppDate();
				}

				//Item start before window, use window startdate
				if (calendarItemStartDate < weekStartDate)
				{
					calendarItemStartDate = weekStartDate;
				}

				// After clamping, startDay is never negative; an item that started before the week
				// sits in column 0.
				int startDay = (calendarItemStartDate - weekStartDate).Days;
				int numberOfDays = (calendarItemEndDate - calendarItemStartDate).Days;

				if (numberOfDays < 0)
				{
					var ex = new Exception("numberOfDays < 0");
					ex.Data.Add("numberOfDays", numberOfDays.ToString());
					ex.Data.Add("weekStartDate", weekStartDate.ToString("dd-MM-yyyyTHH:mm:sszzz"));
					ex.Data.Add("weekEndDate", weekEndDate.ToString("dd-MM-yyyyTHH:mm:sszzz"));
					ex.Data.Add("inputCalendarItem.StartDateTime", inputCalendarItem.AppStartDateTime.ToString("dd-MM-yyyyTHH:mm:sszzz"));
					ex.Data.Add("inputCalendarItem.EndDateTime", inputCalendarItem.AppEndDateTime.ToString("dd-MM-yyyyTHH:mm:sszzz"));
					ex.Data.Add("calendarItemStartDate", calendarItemStartDate.ToString("dd-MM-yyyyTHH:mm:sszzz"));
					ex.Data.Add("calendarItemEndDate", calendarItemEndDate.ToString("dd-MM-yyyyTHH:mm:sszzz"));
					// An end date before the clamped start means the item ended before the week;
					// this is reported as fatal rather than laid out.
					GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
				}

				// Zero-day items still take one column.
				if (numberOfDays == 0) numberOfDays = 1;

				//we hebben nu de startDay en de numberofdays						
				short row = 0;
				// rows = appointment groups in calendarItems
				//check if place found
				//this way you also get the start column
				while (IsRowTaken(calendarItems, row, startDay))
				{
					row++;
				}

				inputCalendarItem.Row = row;
				inputCalendarItem.StartDay = (short)startDay;

				// Bars running past the week are cut at column 7, e.g. startDay 5 with 4 days
				// becomes 2 days.
				if (numberOfDays + startDay > 7)
				{
					numberOfDays = 7 - startDay;
				}

				inputCalendarItem.NumberOfDays = (short)numberOfDays;
				calendarItems.Add(inputCalendarItem);
			}

			totalAppointmentList = new int[7];
			for (int i = 0; i < 7; i++)
			{
				// The highest row covering day i plus one gives the row count for that day, or 0
				// when nothing covers it.
				int? appCountForDay = calendarItems.Where(a => (a.StartDay <= i) && (a.StartDay + a.NumberOfDays > i)).Select(a => (int?)a.Row).Max();
				totalAppointmentList[i] = appCountForDay.HasValue ? appCountForDay.Value + 1 : 0;
			}
		}

		private bool IsRowTaken(List<IWeekCalendarItemLocation> calendarItems, int row, int startDay)
		{
			// Only the last item placed in the row is checked; because items arrive in start order
			// it also ends furthest right of that row's bars.
			var lastItemOnLineRow = calendarItems.Where(a => a.Row == row).LastOrDefault();

			if (lastItemOnLineRow == null)
			{
				//niets gevonden, dus row leeg
				return false;
			}

			// A row is free when the new item starts on or after the day the last bar ends.
			if (startDay >= (lastItemOnLineRow.StartDay + lastItemOnLineRow.NumberOfDays))
			{
				//lastItem is ouder (dag in verleden) en dus ben ik vrij
				return false;
			}

			return true;
		}
	}
}
