/*
 * Drives the calendar search screen. Each change of the search text or of the future/past switch
 * runs a query for up to 100 matching items. Model updates and changes to the excluded categories
 * rerun the same search on a background thread. Every run takes a new version number, and a run
 * whose number is no longer current when its query finishes throws its result away. Results that
 * survive are wrapped as SearchResultVM rows with a formatted date text and published, together
 * with a status message, on the GUI thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Threading;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Drawing;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Threading;
using PrideTia.Apps.ViewModels.Interfaces;
using PrideTia.Apps.ViewModels;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Colors;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Extensions;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.ViewModels.Themes;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Model.Updates;
using XCalendarApp.Queries.CalendarItems;

namespace XCalendarApp.ViewModels.Views.SearchView;

public class SearchVM : VMBase, IMainContentView
{
	/// <summary>
	/// Limit passed to the query; a result list that reaches this count is treated as possibly cut
	/// short and shows the more-results message.
	/// </summary>
	private const int MaxResultCount = 100;

	#region Colors
	public static Color HeaderTextColor => ThemeController.Instance.GetHeaderTextXColor();

	public static Color ChromeTextColor => ThemeController.Instance.GetChromeTextColor();

	public static Color ChromeBackgroundColor => ThemeController.Instance.ChromeTransparentBackgroundColor;
	#endregion

	protected IModel mModel;

	private bool disposed;

	/// <summary>
	/// Incremented atomically at the start of each Search call; only the run holding the latest
	/// value may publish its results.
	/// </summary>
	private int searchVersion;

	/// <summary>
	/// Subscribes to model-wide updates and to the excluded-category collection so the results stay
	/// current; Dispose removes both handlers again.
	/// </summary>
	public SearchVM()
	{
		mModel = XDependencyService.Get<IModel>();
		mModel.ModelUpdated += mModel_ModelUpdated;
		mModel.ViewSettings.ExcludedCategories.CollectionChanged += ViewedCalendarTypes_CollectionChanged;
	}


	private void mModel_ModelUpdated(object sender, ModelUpdateEventArgs e)
	{
		UpdateCalendarItemsInBackground();
	}

	private void ViewedCalendarTypes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		UpdateCalendarItemsInBackground();
	}

	private void Category_CategoryColorChanged(object sender, EventArgs e)
	{
		UpdateCalendarItemsInBackground();
	}

	private void UpdateCalendarItemsInBackground()
	{
		// Search is started without waiting, so the event handler that triggered it returns at
		// once.
		ThreadHelper.RunInBackgroundNoWait(() => Search());
	}

	#region IMainContentView Members
	public string Title => Localizer.GetString("Search");

	public event Action<AppDate>? CurrentDateChanged;
	public event Action<AppDate>? ScrollToDateRequested;
	public ContentViewType CurrentView => ContentViewType.Search;

	public void RequestNavigateToDate(AppDate newDate)
	{ }
	#endregion

	private string searchText;
	public string SearchText
	{
		get => searchText;
		// Setting the text starts a new search straight away; the query itself still runs in the
		// background.
		set
		{ 
			SetProperty(ref searchText, value);
			Search();
		}
	}
	public string FutureTabTitle => Localizer.GetString("Future");
	public string PastTabTitle => Localizer.GetString("Past");

	private bool future = true;
	public bool Future
	{
		get => future;
		set
		{ 
			// Switching between the Future and Past tabs reruns the search with the same text.
			SetProperty(ref future, value);
			Search();
		}
	}

	private List<SearchResultVM> results;
	public List<SearchResultVM> Results
	{
		get => results;
		set => SetProperty(ref results, value);
	}

	private string resultsText;
	public string ResultsText
	{
		get => resultsText;
		set => SetProperty(ref resultsText, value);
	}

	private async void Search()
	{
		try
		{
			// This run's version is taken before any await, so any later call pushes the counter
			// past it.
			int version = Interlocked.Increment(ref searchVersion);
			List<ICalendarItem> result = new();

			// A null or empty search text skips the query, which leaves the result list empty and
			// clears the shown results.
			if ( !string.IsNullOrEmpty(SearchText) )
			{
				await ThreadHelper.RunInBackground(() => result = Mediator.Send<SearchCalendarItemsQuery, List<ICalendarItem>>(new SearchCalendarItemsQuery(SearchText, Future, MaxResultCount)));
			}

			// Results of a search that was superseded by a newer one are dropped.
			if ( version != Volatile.Read(ref searchVersion) )
			{
				return;
			}

			SetResults(result);
		}
		catch ( Exception ex )
		{
			GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
		}
	}

	private void SetResults(List<ICalendarItem> calendarItems)
	{
		List<SearchResultVM> results = new List<SearchResultVM>();

		foreach(var item in calendarItems)
		{
			results.Add(new SearchResultVM(item));
		}

		// No results with non-empty text gives the no-results message, and 100 or more results
		// gives the more-results message; empty text or 1 to 99 results leaves the text empty.
		string resultsText = "";

		if ( results.Count == 0 )
		{
			if ( !String.IsNullOrEmpty(SearchText) )
			{
				resultsText = Localizer.GetString("msgNoSearchResults");
			}
		}
		else if(results.Count >= MaxResultCount)
		{
			resultsText = Localizer.GetString("msgMoreSearchResults");
		}

		// Both properties are assigned on the GUI thread because this method can be reached from
		// background work.
		ThreadHelper.RunAsyncOnGuiThreadNoWait(() =>
			{
				Results = results;
				ResultsText = resultsText;
			}
		);
	}

	protected override void Dispose(bool disposing)
	{
		// Repeated Dispose calls return here, so the handlers are only removed once.
		if (disposed)
			return;

		if (disposing)
		{
			// Dispose managed resources.
			mModel.ModelUpdated -= mModel_ModelUpdated;
			mModel.ViewSettings.ExcludedCategories.CollectionChanged -= ViewedCalendarTypes_CollectionChanged;
		}

		// Call base class implementation.
		disposed = true;
		base.Dispose(disposing);
	}

	public class SearchResultVM : CalendarItemBase
	{
		public SearchResultVM(ICalendarItem item)
		{
			UniqueModelID = item.UniqueModelID;
			Text = item.Subject;
			Date = GetDateString(item);
			Location = item.Location;
			Color = CategoryColors.GetColor(item.CategoryID);
			RsvpStatus = item.RsvpStatus;
		}

		public string Date { get; private set; }

		public string Location { get; private set; }

		/// <summary>
		/// A span longer than one day and two seconds shows "start - end"; otherwise only the start
		/// day is shown, plus the start time for timed items that are not tasks. Example: an
		/// all-day item from Monday 00:00 to Wednesday 00:00 reads Monday - Tuesday, while one from
		/// Monday 00:00 to Tuesday 00:00 spans exactly one day and shows only Monday.
		/// </summary>
		static string GetDateString(ICalendarItem calendarItem)
		{
			var dateTimeString = GetDayString(calendarItem.AppStartDateTime);

			if (calendarItem.AppEndDateTime - calendarItem.AppStartDateTime > new TimeSpan(1,0,0,2))
			{
				var endDate = calendarItem.AppEndDateTime;

				if(calendarItem.IsAllDay) 
				{
					// All-day items show the day before their stored end.
					endDate = endDate.AddDays(-1);
				}

				dateTimeString += " - " + GetDayString(endDate);
			}
			else if (calendarItem.CalendarItemType != CalendarItemType.Task && !calendarItem.IsAllDay)
			{
				dateTimeString += " " + calendarItem.AppStartDateTime.ToTimeFormatH();
			}

			return dateTimeString;
		}

		/// <summary>
		/// Dates within one day of today get relative words; other dates get the abbreviated
		/// weekday plus the culture's month-day pattern, with the year added only when it is not
		/// the current year.
		/// </summary>
		static string GetDayString(AppDateTime datetime)
		{
			if (datetime.Date == AppDateTime.Today.AddDays(-1))
			{
				return Localizer.GetString("Yesterday");
			}
			else if (datetime.Date == AppDateTime.Today)
			{
				return Localizer.GetString("Today");
			}
			else if (datetime.Date == AppDateTime.Today.AddDays(1))
			{
				return Localizer.GetString("Tomorrow");
			}
			else
			{
				string dayString = CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(datetime.DayOfWeek) + " " + datetime.ToString("M");

				if (datetime.Year != AppDateTime.Now.Year)
				{
					return dayString + " " + datetime.ToString("yyyy");
				}

				return dayString;
			}
		}
	}
}
