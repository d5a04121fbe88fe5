/*
 * Backs a settings dialog for calendar view options by exposing fixed option lists and
 * selected-item properties that read from and write to ApplicationSettings.Instance, with the
 * startup view kept on MainVM.Instance instead. Each option list is built on first access and
 * cached in its field. The constructor finds the current setting in each list and preselects the
 * matching item. Setters write a setting only when it differs from the stored value, then call
 * MainVM.Instance.ResetViews; week start day and time format also ask the ScheduleManager to
 * update scheduling without waiting. The default week view type is chosen in a child dialog whose
 * callback assigns it.
 */
using BraneLin.Apps.Common.DateTimes;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.ViewModels.Dialogs;
using PrideTia.Apps.ViewModels.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.Common.Settings;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.ViewModels.Views.WeekView.Settings;


namespace XCalendarApp.ViewModels.Dialogs.Settings
{

	public class ViewOptionsSettingsDialogVM : DialogVMBase
	{

		/// <summary>
		/// Caches for the option lists; each stays null until its property is first read.
		/// </summary>
		List<WeekStartDayVM> weekStartDays = null;
		List<TimeFormatVM> timeFormats = null;
		List<HourSizeVM> hourSizes = null;
		List<StartupViewVM> startupViews = null;

		TimeFormatVM selectedTimeDisplayFormat = null;

		List<DayStartHourVM> dayStartHours = null;
		DayStartHourVM selectedDayStartHour = null;

		HourSizeVM selectedHourSize = null;

		/// <summary>
		/// Seeded from WeekViewSettings in the constructor and afterwards set through the
		/// DefaultWeekViewType property.
		/// </summary>
		public WeekViewType _defaultWeekViewType = default;

		StartupViewVM selectedStartupView = null;

		public ViewOptionsSettingsDialogVM() : base()
		{
			Title = Localizer.GetString("ViewOptions");

			var settings = ApplicationSettings.Instance;
			// These two assignments go through the property setters, but the matched item's Value
			// equals the stored setting, so the change check inside each setter skips the write
			// and the view reset.
			this.SelectedDayStartHour = DayStartHours.FirstOrDefault(dsh => dsh.Value == settings.DayStartHour);
			this.SelectedTimeDisplayFormat = TimeFormats.FirstOrDefault(tf => tf.Value == settings.TimeDisplayFormat);
			// Hour size and startup view are assigned to their fields directly, so their setters
			// and side effects do not run during construction.
			selectedHourSize = HourSizes.FirstOrDefault(hs => hs.Value == settings.HourSize);
			selectedStartupView = StartupViews.FirstOrDefault(sv => sv.Value == MainVM.Instance.StartupContentViewType);

			DefaultWeekViewType = WeekViewSettings.Instance.DefaultWeekViewType;
		}

		public override void OnBackCommand()
		{
			this.CloseDialog();
		}

		public List<WeekStartDayVM> WeekStartDays
		{
			get
			{
				if (weekStartDays == null)
				{
					// Only Saturday, Sunday and Monday are offered, each named through GetDayName.
					weekStartDays = new List<WeekStartDayVM>
					{
						new WeekStartDayVM { DayOfWeek = DayOfWeek.Saturday, DayName = DayOfWeek.Saturday.GetDayName() },
						new WeekStartDayVM { DayOfWeek = DayOfWeek.Sunday, DayName = DayOfWeek.Sunday.GetDayName() },
						new WeekStartDayVM { DayOfWeek = DayOfWeek.Monday, DayName = DayOfWeek.Monday.GetDayName() }
					};
				}
				return weekStartDays;
			}
		}

		public WeekStartDayVM SelectedWeekStartDay
		{
			get
			{
				// Derived from the stored setting on every read rather than cached; Single throws
				// if the stored first day is not one of the three offered days.
				return WeekStartDays.Single(wsd => wsd.DayOfWeek == ApplicationSettings.Instance.FirstDayOfWeek);
			}
			set
			{
				var settings = ApplicationSettings.Instance;
				// Only a real change resets the views and reschedules, so assigning the current
				// day again does nothing.
				if (settings.FirstDayOfWeek != value.DayOfWeek)
				{
					settings.FirstDayOfWeek = value.DayOfWeek;
					MainVM.Instance.ResetViews();
					XDependencyService.Get<ScheduleManager>().UpdateSchedulingNoWait();
				}
			}
		}


		public List<TimeFormatVM> TimeFormats
		{
			get
			{
				if (timeFormats == null)
				{
					var _timeFormats = new List<TimeFormatVM>();
					_timeFormats.Add(new TimeFormatVM { Name = Localizer.GetString("TimeFormat24"), Value = TimeDisplayFormat.Hours24 });
					_timeFormats.Add(new TimeFormatVM { Name = Localizer.GetString("TimeFormatAmPm"), Value = TimeDisplayFormat.Hours12AmPm });
					timeFormats = _timeFormats;
				}
				return timeFormats;
			}
		}

		public List<HourSizeVM> HourSizes
		{
			get
			{
				if (hourSizes == null)
				{
					var _hourSizes = new List<HourSizeVM>();
					_hourSizes.Add(new HourSizeVM { Name = Localizer.GetString("Small"), Value = SizeSetting.Small });
					_hourSizes.Add(new HourSizeVM { Name = Localizer.GetString("Medium"), Value = SizeSetting.Medium });
					_hourSizes.Add(new HourSizeVM { Name = Localizer.GetString("Large"), Value = SizeSetting.Large });
					hourSizes = _hourSizes;
				}
				return hourSizes;
			}
		}

		public List<StartupViewVM> StartupViews
		{
			get
			{
				if (startupViews == null)
				{
					var _startupViews = new List<StartupViewVM>();
					// This entry's Value is null, which SelectedStartupView copies as null into
					// MainVM.Instance.StartupContentViewType, and the constructor selects it when
					// that property is null.
					_startupViews.Add(new StartupViewVM { Name = Localizer.GetString("Last"), Value = null });
					_startupViews.Add(new StartupViewVM { Name = Localizer.GetString("btnNavList"), Value = ContentViewType.List });
					_startupViews.Add(new StartupViewVM { Name = Localizer.GetString("btnNavMonth"), Value = ContentViewType.Month });
					_startupViews.Add(new StartupViewVM { Name = Localizer.GetString("btnNavWeek"), Value = ContentViewType.Week });
					_startupViews.Add(new StartupViewVM { Name = Localizer.GetString("btnNavDay"), Value = ContentViewType.Day });
					_startupViews.Add(new StartupViewVM { Name = Localizer.GetString("btnNavYear"), Value = ContentViewType.Year });
					startupViews = _startupViews;
				}
				return startupViews;
			}
		}

		public TimeFormatVM SelectedTimeDisplayFormat
		{
			get
			{
				return selectedTimeDisplayFormat;
			}
			set
			{
				// The cached selection is updated even when the setting is unchanged; only a
				// different format triggers the view reset and the scheduling update.
				selectedTimeDisplayFormat = value;
				var timeDisplayFormat = value.Value;
				var settings = ApplicationSettings.Instance;
				if (settings.TimeDisplayFormat != timeDisplayFormat)
				{
					settings.TimeDisplayFormat = timeDisplayFormat;
					MainVM.Instance.ResetViews();
					XDependencyService.Get<ScheduleManager>().UpdateSchedulingNoWait();
				}
			}
		}

		public List<DayStartHourVM> DayStartHours
		{
			get
			{
				if (dayStartHours == null)
				{
					dayStartHours = new List<DayStartHourVM>();
					// Builds 13 entries for hours 0 through 12; the "00" format pads the hour, so
					// 7 becomes "07:00" and 12 becomes "12:00".
					for (int h = 0; h < 13; h++)
					{
						var dayStartHour = new DayStartHourVM { Name = h.ToString("00") + ":00", Value = h };
						dayStartHours.Add(dayStartHour);
					}
				}
				return dayStartHours;
			}
		}

		public DayStartHourVM SelectedDayStartHour
		{
			get
			{
				return selectedDayStartHour;
			}
			set
			{
				selectedDayStartHour = value;
				var settings = ApplicationSettings.Instance;
				// Unlike the time format, a day start hour change only resets the views and does
				// not update scheduling.
				if (settings.DayStartHour != value.Value)
				{
					settings.DayStartHour = value.Value;
					MainVM.Instance.ResetViews();
				}
			}
		}

		public HourSizeVM SelectedHourSize
		{
			get
			{
				return selectedHourSize;
			}
			set
			{
				selectedHourSize = value;
				var settings = ApplicationSettings.Instance;
				// Same pattern as the day start hour: a change resets the views, with no
				// scheduling update.
				if (settings.HourSize != value.Value)
				{
					settings.HourSize = value.Value;
					MainVM.Instance.ResetViews();
				}
			}
		}

		public bool ShowWeekNumbers
		{
			get
			{
				// These toggles keep no field of their own; they read and write
				// ApplicationSettings.Instance directly and reset the views only when the value
				// changes.
				return ApplicationSettings.Instance.ShowWeekNumbers;
			}
			set
			{
				if (value != ApplicationSettings.Instance.ShowWeekNumbers)
				{
					ApplicationSettings.Instance.ShowWeekNumbers = value;
					MainVM.Instance.ResetViews();
				}
			}
		}

		public bool ShowUnansweredInvites
		{
			get
			{
				return ApplicationSettings.Instance.ShowUnansweredInvites;
			}
			set
			{
				if (value != ApplicationSettings.Instance.ShowUnansweredInvites)
				{
					ApplicationSettings.Instance.ShowUnansweredInvites = value;
					MainVM.Instance.ResetViews();
				}
			}
		}

		public bool ShowMonthDayPopup
		{
			get
			{
				return ApplicationSettings.Instance.ShowMonthDayPopup;
			}
			set
			{
				if (value != ApplicationSettings.Instance.ShowMonthDayPopup)
				{
					ApplicationSettings.Instance.ShowMonthDayPopup = value;
					MainVM.Instance.ResetViews();
				}
			}
		}

		public WeekViewType DefaultWeekViewType
		{
			get
			{
				return _defaultWeekViewType;
			}
			set
			{
				SetProperty(ref _defaultWeekViewType, value);
			}
		}

		public StartupViewVM SelectedStartupView
		{
			get
			{
				return selectedStartupView;
			}
			set
			{
				selectedStartupView = value;
				// There are no views to reset here; only MainVM.Instance.StartupContentViewType is
				// updated, and only when it differs.
				if (MainVM.Instance.StartupContentViewType != value.Value)
				{
					MainVM.Instance.StartupContentViewType = value.Value;
				}
			}
		}


		public void OnSelectDefaultWeekViewCommand()
		{
			// The child dialog gets OnSelectedWeekViewType as its callback, which passes the
			// chosen type into DefaultWeekViewType.
			Show(new SelectWeekViewTypeDialogVM(OnSelectedWeekViewType));
		}

		private void OnSelectedWeekViewType(WeekViewType weekViewType)
		{
			DefaultWeekViewType = weekViewType;
		}


		/// <summary>
		/// Small item types that pair a display label with the value it stands for; each ToString
		/// returns the label.
		/// </summary>
		public class WeekStartDayVM
		{
			public DayOfWeek DayOfWeek { get; set; }
			public string DayName { get; set; }

			public override string ToString()
			{
				return this.DayName;
			}
		}

		public class DayStartHourVM
		{
			public string Name { get; set; }
			public int Value { get; set; }
			public override string ToString()
			{
				return this.Name;
			}
		}

		public class TimeFormatVM
		{
			public string Name { get; set; }
			public TimeDisplayFormat Value { get; set; }
			public override string ToString()
			{
				return this.Name;
			}
		}

		public class HourSizeVM
		{
			public string Name { get; set; }
			public SizeSetting Value { get; set; }
			public override string ToString()
			{
				return this.Name;
			}
		}

		public class StartupViewVM
		{
			public string Name { get; set; }
			/// <summary>
			/// Nullable so that one entry can carry no view type.
			/// </summary>
			public ContentViewType? Value { get; set; }
			public override string ToString()
			{
				return this.Name;
			}
		}
	}
}
