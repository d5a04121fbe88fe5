/*
 * Carries the display data for one item in a calendar view and opens its detail view when the item
 * is selected.
 */
using System;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Drawing;
using BraneLin.Apps.Common.Extensions;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.ViewModels.Interfaces;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.ViewModels.Themes;
using XCalendarApp.ViewModels.Views;

namespace XCalendarApp.ViewModels.Common;

public class CalendarItemBase
{
	public UniqueModelID UniqueModelID { get; set; }
	public CalendarItemType CalendarItemType { get; set; }
	public AppDateTime AppStartDateTime { get; set; }
	public AppDateTime AppEndDateTime { get; set; }
	public string Text { get; set; }
	public bool IsAllDay { get; set; }
	public Color Color { get; set; }
	public RsvpType RsvpStatus { get; set; }

	/// <summary>
	/// Builds the detail view model for UniqueModelID and navigates only when the builder returns
	/// one; because the method is async void, failures are caught here and passed to the global
	/// handler.
	/// </summary>
	public async void OnSelectCommand()
	{
		try
		{
			var builder = new CalendarItemVMBuilder();
			var vm = await builder.Create(UniqueModelID);
			if (vm != null)
			{
				XDependencyService.Get<INavigationManager>().Show(vm);
			}
		}
		catch (Exception ex)
		{
			GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
		}
	}

	// convenient colors

	public static Color AppointmentTextColor
	{
		// Read from the theme controller on every access, so it follows the theme in effect at
		// that moment.
		get { return ThemeController.Instance.GetAppointmentTextColor(); }
	}
}
