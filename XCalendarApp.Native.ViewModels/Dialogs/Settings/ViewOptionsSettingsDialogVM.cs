/*
 * Backs the view options dialog, which pairs each lazily built list of name/value items with a
 * selected item. Most setters write the choice to ApplicationSettings or MainVM, but only when it
 * differs from the stored value. Changes that affect rendering call MainVM.Instance.ResetViews,
 * and changes to the first day of the week or the time format also ask the schedule manager to
 * update scheduling. The constructor sets each starting selection by finding the list item whose
 * value matches the stored setting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using XCalendarApp.ApplicationControl;
using XCalendarApp.Common.Configuration;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Settings;
using XCalendarApp.Native.ViewModels.Main;
using XCalendarApp.Native.ViewModels.Views.WeekView.Settings;

namespace XCalendarApp.Native.ViewModels.Dialogs.Settings
{
    public class ViewOptionsSettingsDialogVM : DialogVMBase
    {
        List<WeekStartDayVM> weekStartDays;
        List<TimeFormatVM> timeFormats;
        List<HourSizeVM> hourSizes;

        List<StartupViewVM> startupViews;

        TimeFormatVM selectedTimeDisplayFormat;

        public ViewOptionsSettingsDialogVM()
        {
            Title = Localizer.GetString("ViewOptions");

            var settings = ApplicationSettings.Instance;

            // Goes through the public setter; because the matched item equals the stored hour, the
            // setter finds no change and ResetViews is not called. The stored DayStartHour must be
            // in 0–12 to match, since the setter reads value.Value and would fail on a null
            // result.
            SelectedDayStartHour = DayStartHours.FirstOrDefault(dsh => dsh.Value == settings.DayStartHour);

            // Also goes through the setter, where the stored format compares equal, so no reset or
            // rescheduling is triggered here; the stored format must be one of the two listed
            // items.
            SelectedTimeDisplayFormat = TimeFormats.FirstOrDefault(tf => tf.Value == settings.TimeDisplayFormat);

            // Assigns the backing field directly, bypassing the setter, so nothing is written or
            // reset; if no size matches, the selection stays null.
            selectedHourSize = HourSizes.FirstOrDefault(hs => hs.Value == settings.HourSize);

            // Assigns the field directly as well; a null StartupContentViewType matches the first
            // item, whose Value is null.
            selectedStartupView = StartupViews.FirstOrDefault(sv => sv.Value == MainVM.Instance.StartupContentViewType);

            // Seeds the dialog's copy from WeekViewSettings; later changes go only through the
            // DefaultWeekViewType property.
            DefaultWeekViewType = WeekViewSettings.Instance.DefaultWeekViewType;
        }

        public override void OnBackCommand()
        {
            CloseDialog();
        }

        public List<WeekStartDayVM> WeekStartDays
        {
            get
            {
                if (weekStartDays == null)
                {
                    // Only Saturday, Sunday and Monday are offered as week start days, each named
                    // through DateTimeExtensions.GetDayName.
                    weekStartDays = new List<WeekStartDayVM>()
                    {
                        new WeekStartDayVM() { DayOfWeek = DayOfWeek.Saturday, DayName = DateTimeExtensions.GetDayName(DayOfWeek.Saturday) },
                        new WeekStartDayVM() { DayOfWeek = DayOfWeek.Sunday, DayName = DateTimeExtensions.GetDayName(DayOfWeek.Sunday) },
                        new WeekStartDayVM() { DayOfWeek = DayOfWeek.Monday, DayName = DateTimeExtensions.GetDayName(DayOfWeek.Monday) },
                    };
                }

                return weekStartDays;
            }
        }

        /// <summary>
        /// SelectedWeekStartDay
        /// </summary>
        public WeekStartDayVM SelectedWeekStartDay
        {
            get
            {
                // There is no backing field: the selection is recomputed from settings on each
                // read. Single throws InvalidOperationException if the stored FirstDayOfWeek is
                // not one of the three listed days.
                var selected = WeekStartDays.Single(wsd => wsd.DayOfWeek == ApplicationSettings.Instance.FirstDayOfWeek);

                return selected;
            }
            set
            {
                var settings = ApplicationSettings.Instance;
                // The equality guard keeps a binding that writes back the current value from
                // resetting views and rescheduling.
                if (settings.FirstDayOfWeek != value.DayOfWeek)
                {
                    settings.FirstDayOfWeek = value.DayOfWeek;

                    // FirstDayOfWeek is for both month 'week headers' and week view. Below updates both.
                    MainVM.Instance.ResetViews();

                    // Scheduling may have changed
                    CalendarApplication.Instance.ScheduleManager.UpdateSchedulingNoWait();
                }
            }
        }

        /// <summary>
        /// TimeFormats
        /// </summary>
        public List<TimeFormatVM> TimeFormats
        {
            get
            {
                if (timeFormats == null)
                {
                    var list = new List<TimeFormatVM>();

                    list.Add(new TimeFormatVM() { Name = Localizer.GetString("TimeFormat24"), Value = TimeDisplayFormat.Format24Hour });
                    list.Add(new TimeFormatVM() { Name = Localizer.GetString("TimeFormatAmPm"), Value = TimeDisplayFormat.FormatAmPm });

                    timeFormats = list;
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
                    var list = new List<HourSizeVM>();

                    list.Add(new HourSizeVM() { Name = Localizer.GetString("Small"), Value = SizeSetting.Small });
                    list.Add(new HourSizeVM() { Name = Localizer.GetString("Medium"), Value = SizeSetting.Medium });
                    list.Add(new HourSizeVM() { Name = Localizer.GetString("Large"), Value = SizeSetting.Large });

                    hourSizes = list;
                }

                return hourSizes;
            }
        }

        /// <summary>
        /// StartupViews
        /// </summary>
        public List<StartupViewVM> StartupViews
        {
            get
            {
                if (startupViews == null)
                {
                    var list = new List<StartupViewVM>();

                    // StartupContentViewType is nullable, and this item stands for the null value,
                    // so choosing it stores null.
                    list.Add(new StartupViewVM() { Name = Localizer.GetString("Last"), Value = null });
                    list.Add(new StartupViewVM() { Name = Localizer.GetString("btnNavList"), Value = ContentViewType.List });
                    list.Add(new StartupViewVM() { Name = Localizer.GetString("btnNavMonth"), Value = ContentViewType.Month });
                    list.Add(new StartupViewVM() { Name = Localizer.GetString("btnNavWeek"), Value = ContentViewType.Week });
                    list.Add(new StartupViewVM() { Name = Localizer.GetString("btnNavDay"), Value = ContentViewType.Day });
                    list.Add(new StartupViewVM() { Name = Localizer.GetString("btnNavYear"), Value = ContentViewType.Year });

                    startupViews = list;
                }

                return startupViews;
            }
        }

        /// <summary>
        /// SelectedTimeDisplayFormat
        /// </summary>
        public TimeFormatVM SelectedTimeDisplayFormat
        {
            get
            {
                return selectedTimeDisplayFormat;
            }
            set
            {
                // The field is stored before the comparison, so the getter returns the newly
                // chosen item even when the setting already held that format; value must be
                // non-null.
                selectedTimeDisplayFormat = value;

                var v = value.Value;

                var settings = ApplicationSettings.Instance;

                if (settings.TimeDisplayFormat != v)
                {
                    settings.TimeDisplayFormat = v;

                    // TimeDisplayFormat affects all views. Below updates them.
                    MainVM.Instance.ResetViews();

                    // Scheduling may have changed
                    CalendarApplication.Instance.ScheduleManager.UpdateSchedulingNoWait();
                }
            }
        }
        List<DayStartHourVM> dayStartHours;
        DayStartHourVM selectedDayStartHour;

        public List<DayStartHourVM> DayStartHours
        {
            get
            {
                if (dayStartHours == null)
                {
                    dayStartHours = new List<DayStartHourVM>();
                    // The loop runs from 0 to 12 inclusive, giving 13 items; for example, i = 7
                    // yields Name "07:00" with Value 7.
                    for (int i = 0; i <= 12; i++)
                    {
                        var dsh = new DayStartHourVM()
                        {
                            Name = i.ToString("00") + ":00",
                            Value = i,
                        };
                        dayStartHours.Add(dsh);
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
                // As with the time format, the item is kept even when the stored hour is
                // unchanged; unlike the week start and time format, this change resets views but
                // does not trigger rescheduling.
                selectedDayStartHour = value;

                var settings = ApplicationSettings.Instance;

                if (settings.DayStartHour != value.Value)
                {
                    settings.DayStartHour = value.Value;

                    // DayStartHour affects month week rows and weekviews. Below updates both.
                    MainVM.Instance.ResetViews();
                }
            }
        }

        /// <summary>
        /// SelectedHourSize
        /// </summary>
        HourSizeVM selectedHourSize;
        public HourSizeVM SelectedHourSize
        {
            get
            {
                return selectedHourSize;
            }
            set
            {
                // The same pattern applies: keep the item, then write and reset only when
                // SizeSetting actually differs.
                selectedHourSize = value;

                var settings = ApplicationSettings.Instance;

                if (settings.HourSize != value.Value)
                {
                    settings.HourSize = value.Value;

                    // HourSize affects month week rows and weekviews. Below updates both.
                    MainVM.Instance.ResetViews();
                }
            }
        }

        public bool ShowWeekNumbers
        {
            get
            {
                return ApplicationSettings.Instance.ShowWeekNumbers;
            }
            set
            {
                // These three toggles read straight from ApplicationSettings and have no backing
                // field; the guard means that only a real change resets the views.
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

        public WeekViewType _defaultWeekViewType;
        public WeekViewType DefaultWeekViewType
        {
            get
            {
                return _defaultWeekViewType;
            }
            set
            {
                // SetProperty stores the new value in the field used for binding; it is fed by the
                // constructor and by the week view picker callback.
                SetProperty(ref _defaultWeekViewType, value);
            }
        }

        StartupViewVM selectedStartupView;
        public StartupViewVM SelectedStartupView
        {
            get
            {
                return selectedStartupView;
            }
            set
            {
                selectedStartupView = value;

                var sv = value.Value;
                // Nullable comparison: choosing the null item when StartupContentViewType is
                // already null counts as equal, so nothing is written.
                if (MainVM.Instance.StartupContentViewType != sv)
                {
                    MainVM.Instance.StartupContentViewType = sv;
                }
            }
        }

        public void OnSelectDefaultWeekViewCommand()
        {
            // The picker reports its choice through OnSelectedWeekViewType, which routes it into
            // the DefaultWeekViewType property.
            Show(new SelectWeekViewTypeDialogVM(OnSelectedWeekViewType));
        }

        void OnSelectedWeekViewType(WeekViewType weekViewType)
        {
            DefaultWeekViewType = weekViewType;
        }

        /// <summary>
        /// Pairs a day with its display name; ToString returns the name, as the other nested item
        /// classes do, so plain list controls show readable text.
        /// </summary>
        public class WeekStartDayVM
        {
            public DayOfWeek DayOfWeek { get; set; }
            public string DayName { get; set; }

            public override string ToString()
            {
                return DayName;
            }
        }

        public class DayStartHourVM
        {
            public string Name { get; set; }
            public int Value { get; set; }

            public override string ToString()
            {
                return Name;
            }
        }

        public class TimeFormatVM
        {
            public string Name { get; set; }
            public TimeDisplayFormat Value { get; set; }

            public override string ToString()
            {
                return Name;
            }
        }

        public class HourSizeVM
        {
            public string Name { get; set; }
            public SizeSetting Value { get; set; }

            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Value is nullable, so it can hold the null "no fixed view" choice used for
        /// StartupContentViewType.
        /// </summary>
        public class StartupViewVM
        {
            public string Name { get; set; }
            public ContentViewType? Value { get; set; }

            public override string ToString()
            {
                return Name;
            }
        }
    }
}
