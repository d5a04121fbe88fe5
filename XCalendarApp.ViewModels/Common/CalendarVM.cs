/*
 * Wraps a calendar and its account for display, exposing their IDs and names as read-through
 * properties.
 */
using System;
using BraneLin.Apps.Common.Drawing;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.ViewModels.Common;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.ViewModels.Colors;

namespace XCalendarApp.ViewModels.Common;

public class CalendarVM
{
	public CalendarVM(IAccount account, ICalendar calendar)
	{
		this.Account = account;
		this.Calendar = calendar;
		// The color is looked up once from the category here and stays as computed, while the name
		// and ID getters read the wrapped objects each time.
		CalendarColor = CategoryColors.GetColor(calendar.CategoryID);
	}

	internal ICalendar Calendar { get; set; }
	internal IAccount Account { get; set; }

	public Guid CalendarID { get { return Calendar.CalendarID; } }
	public string CalendarName { get { return Calendar.Name; } }
	public AccountType AccountType { get { return Account.AccountType; } }
	public string AccountName { get { return Account.ProviderAccountEMail; } }
	public Color CalendarColor { get; private set; }
}
