/*
 * Keeps a list of calendar items matching the search text, and runs the model search again
 * whenever the text, the future/past choice, the model data, the excluded categories or the
 * birthday color changes. Each run takes a new generation number and searches on a background
 * task. It then publishes under a lock, but only if no newer run started in the meantime.
 * Published items are wrapped in SearchResultVM rows with a localized date label and a status
 * message, and handed to the GUI thread. Dispose detaches the event handlers that the constructor
 * attaches.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Collections.Specialized;
using System.Threading;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Responsiveness;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.MonthSearch;
using XCalendarApp.Model.Settings;
using XCalendarApp.Model.Updates;
using XCalendarApp.Native.ViewModels;
using XCalendarApp.Native.ViewModels.Colors;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Main;
using XCalendarApp.Native.ViewModels.Themes;
using XCalendarApp.Native.XGui;

namespace XCalendarApp.Native.ViewModels.SearchView
{
	public class SearchVM : VMBase, IMainContentView
	{
		/// <summary>
		/// Upper bound passed to the model search; reaching it shows the more-results message
		/// rather than the no-results one.
		/// </summary>
		const int MaxResultCount = 100;

		protected IModel mModel;

		/// <summary>
		/// Incremented atomically by every Search call; a run publishes only while its own number
		/// is still the latest.
		/// </summary>
		private int searchGeneration;
		private readonly object searchResultLock = new object();

		public SearchVM()
		{
			mModel = ApplicationControl.CalendarApplication.Instance.GetModel();
			mModel.ModelUpdated += mModel_ModelUpdated;
			mModel.ViewSettings.ExcludedCategories.CollectionChanged += ViewedCalendarTypes_CollectionChanged;
			// Category.BirthdayColorChanged is static, so this subscription keeps the instance
			// reachable until Dispose removes it.
			Category.BirthdayColorChanged += Category_CategoryColorChanged;
		}

		private void mModel_ModelUpdated(object sender, ModelUpdateEventArgs e)
		{
			UpdateCalendarItemsInBackground();
		}

		private void ViewedCalendarTypes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			UpdateCalendarItemsInBackground();
		}

		void Category_CategoryColorChanged(object sender, EventArgs e)
		{
			UpdateCalendarItemsInBackground();
		}

		private void UpdateCalendarItemsInBackground()
		{
			// Runs Search off the calling thread so that event raisers don't wait on it; Search
			// itself moves the model query to another background task.
			ApplicationResponsiveness.RunInBackgroundNoWait(() =>
			{
				Search();
			});
		}

		/// <summary>
		/// Being async void, callers cannot await it or see its failures, so every exception goes
		/// to the fatal handler below. Null or empty SearchText skips the model and publishes an
		/// empty list, which clears earlier results.
		/// </summary>
		private async void Search()
		{
			try
			{
				// Example: typing two characters quickly starts runs 1 and 2; if run 1 finishes
				// last, it sees searchGeneration == 2 and drops its result.
				var generation = Interlocked.Increment(ref searchGeneration);
				var result = new List<ICalendarItem>();
				if (!string.IsNullOrEmpty(SearchText))
				{
					await ApplicationResponsiveness.RunInBackground(() =>
					{
						result = mModel.SearchCalendarItems(SearchText, Future, MaxResultCount);
					});
				}
				// The lock keeps the generation check and the SetResults call together when
				// several runs finish at the same time.
				lock (searchResultLock)
				{
					// Only the most recent search may publish its results.
					if (generation == Volatile.Read(ref searchGeneration))
					{
						SetResults(result);
					}
				}
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}

		private void SetResults(List<ICalendarItem> calendarItems)
		{
			var results = new List<SearchResultVM>();
			foreach (var schedule in calendarItems)
			{
				var result = new SearchResultVM(schedule);
				results.Add(result);
			}

			var resultsText = "";
			// Zero results show the no-results message only when there was search text, so a
			// cleared box shows no message; a count of MaxResultCount or more means the limit was
			// reached.
			if (results.Count == 0)
			{
				if (!string.IsNullOrEmpty(SearchText))
				{
					resultsText = Localizer.GetString("msgNoSearchResults");
				}
			}
			else if (results.Count >= MaxResultCount)
			{
				resultsText = Localizer.GetString("msgMoreSearchResults");
			}

			// Results and ResultsText are assigned together on the GUI thread; the caller does not
			// wait for this.
			ApplicationResponsiveness.RunAsyncOnGuiThreadNoWait(() =>
			{
				Results = results;
				ResultsText = resultsText;
			});
		}

		private string searchText;
		public string SearchText
		{
			get
			{
				return searchText;
			}
			set
			{
				// Search runs on every assignment, after the new value is stored, so the search
				// reads the updated text.
				SetProperty(ref searchText, value);
				Search();
			}
		}

		private bool future = true;
		public bool Future
		{
			get
			{
				return future;
			}
			set
			{
				// Defaults to true and is passed to the model search; changing it runs the search
				// again.
				SetProperty(ref future, value);
				Search();
			}
		}

		private List<SearchResultVM> results;
		public List<SearchResultVM> Results
		{
			get
			{
				return results;
			}
			set
			{
				SetProperty(ref results, value);
			}
		}

		private string resultsText;
		public string ResultsText
		{
			get
			{
				return resultsText;
			}
			set
			{
				SetProperty(ref resultsText, value);
			}
		}

		public event Action<AppDate> CurrentDateChanged;

		public event Action<AppDate> ScrollToDateRequested;
		public void RequestNavigateToDate(AppDate newDate)
		{ }

		public ContentViewType CurrentView
		{
			get { return ContentViewType.Search; }
		}

		public string Title
		{
			get { return Localizer.GetString("Search"); }
		}

		public string FutureTabTitle
		{
			get { return Localizer.GetString("Future"); }
		}

		public string PastTabTitle
		{
			get { return Localizer.GetString("Past"); }
		}

		#region Subclasses

		public class SearchResultVM : CalendarItemBase
		{
			/// <summary>
			/// Copies what the row shows from the item once; rows change only when a new search
			/// builds new ones.
			/// </summary>
			public SearchResultVM(ICalendarItem item)
			{
				this.UniqueModelID = item.UniqueModelID;
				Text = item.Subject;
				Date = GetDateString(item);
				Location = item.Location;

				this.Color = CategoryColors.GetColor(item.CategoryID);
				this.RsvpStatus = item.RsvpStatus;
			}

			public string Date { get; private set; }
			public string Location { get; private set; }

			private static string GetDateString(ICalendarItem calendarItem)
			{
				var text = GetDayString(calendarItem.AppStartDateTime);
				var duration = calendarItem.AppEndDateTime - calendarItem.AppStartDateTime;
				// Spans longer than one day plus two seconds show a start-to-end day range. For
				// all-day items the end moves back one day, so an item from Monday 00:00 to
				// Wednesday 00:00 reads Monday - Tuesday. A single all-day item of exactly one day
				// stays under the threshold and shows only its start day, while a short timed,
				// non-birthday item adds its start time.
				if (duration > new TimeSpan(1, 0, 0, 2))
				{
					var endDate = calendarItem.AppEndDateTime;
					if (calendarItem.IsAllDay)
					{
						endDate = endDate.AddDays(-1);
					}
					text += " - " + GetDayString(endDate);
				}
				else if (calendarItem.CalendarItemType != CalendarItemType.Birthday && !calendarItem.IsAllDay)
				{
					text += " " + calendarItem.AppStartDateTime.ToTimeFormatH();
				}

				return text;
			}

			/// <summary>
			/// Uses Yesterday/Today/Tomorrow relative to AppDateTime.Today; other days get the
			/// culture's abbreviated weekday and month-day pattern, plus the year only when it
			/// differs from the current year.
			/// </summary>
			private static string GetDayString(AppDateTime datetime)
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
					var text = CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(datetime.DayOfWeek) + " " + datetime.ToString("M");
					if (datetime.Year != AppDateTime.Now.Year)
					{
						text += " " + datetime.ToString("yyyy");
					}
					return text;
				}
			}
		}

		#endregion

		#region Colors

		public static XColor HeaderTextColor { get { return ThemeController.Instance.GetHeaderTextXColor(); } }
		public static XColor ChromeTextColor { get { return ThemeController.Instance.GetChromeTextColor(); } }
		public static XColor ChromeBackgroundColor { get { return ThemeController.Instance.ChromeTransparentBackgroundColor; } }

		#endregion

		#region IDisposable Support

		/// <summary>
		/// The disposed flag makes repeated calls return early; handlers are detached only when
		/// disposing is true, and the base class is called on the first call.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposed)
				return;

			if (disposing)
			{
				mModel.ModelUpdated -= mModel_ModelUpdated;
				mModel.ViewSettings.ExcludedCategories.CollectionChanged -= ViewedCalendarTypes_CollectionChanged;
				Category.BirthdayColorChanged -= Category_CategoryColorChanged;
			}

			disposed = true;
			base.Dispose(disposing);
		}

		private bool disposed = false;

		#endregion
	}
}
