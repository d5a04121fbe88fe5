/*
 * Backs the widget settings dialog, which offers per-calendar and birthday visibility toggles and
 * the widget's text color, background color and opacity. The toggles update a local flag, then
 * await CalendarApplication to store the inverse "hide on widget" state, and any exception goes to
 * the fatal global handler. The color and opacity setters write WidgetSettings, raise a change
 * notification and ask the schedule manager to update scheduling. A theme picked in the picker is
 * applied through those same setters before CloseDialog is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using XCalendarApp.ApplicationControl;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Native.ViewModels.Widgets;
using XCalendarApp.Common;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.Native.ViewModels.Dialogs.Settings
{
    public class WidgetSettingsDialogVM : DialogVMBase
    {
        public class ColorBlackWhiteVM
        {
            public WidgetColorBlackWhite Value { get; set; }

            public override string ToString()
            {
                // The enum member name is used as the localization key for the displayed text.
                return Localizer.GetString(Value.ToString());
            }
        }

        public class WidgetSettingsAccountVM
        {
            public class WidgetSettingsCalendarVM
            {
                public Guid CalendarID { get; set; }
                public string CalendarName { get; set; }
                public bool ShowOnWidget { get; set; }
                /// <summary>
                /// Because the method is async void, no caller can catch its exceptions, so the
                /// try/catch here is the only place a failed save is handled.
                /// </summary>
                public async void OnCalendarShowWidgetSelectedCommand(bool isChecked)
                {
                    try
                    {
                        var newValue = isChecked;
                        if (newValue != ShowOnWidget)
                        {
                            // The flag is updated before the await, so a second toggle arriving
                            // during the save compares against the new value.
                            ShowOnWidget = newValue;

                            // Storage keeps a "hide" flag, which is the inverse of the checkbox.
                            await CalendarApplication.Instance.SetCalendarHideOnWidget(CalendarID, !newValue);
                        }
                    }
                    catch (Exception exc)
                    {
                        GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
                    }
                }
            }

            public AccountType AccountType { get; set; }
            public string AccountTitle { get; set; }

            public string AccountDescription { get; set; }

            public List<WidgetSettingsCalendarVM> Calendars { get; set; }
        }

        public string BirthdayText { get; private set; }
        public bool ShowBirthdays { get; set; }
        public List<WidgetSettingsAccountVM> Accounts { get; private set; }

        /// <summary>
        /// Holds exactly two entries, White and Black; TextColor, BackgroundColor and OnSelected
        /// all look up items in this list.
        /// </summary>
        public List<ColorBlackWhiteVM> BlackWhiteColors = new List<ColorBlackWhiteVM>()
        {
            new ColorBlackWhiteVM() { Value = WidgetColorBlackWhite.White },
            new ColorBlackWhiteVM() { Value = WidgetColorBlackWhite.Black },
        };

        public WidgetSettingsDialogVM()
        {
            Title = Localizer.GetString("WidgetSettings");
            BirthdayText = Localizer.GetString("Birthday");
            // The stored setting is a hide flag, so it is inverted for the checkbox.
            ShowBirthdays = !ApplicationSettings.Instance.HideBirthdaysOnWidget;

            // Accounts are sorted by their type's display title, and only calendars with Display
            // set are listed. The cast to ICalendarAccount throws InvalidCastException for any
            // account that does not implement it.
            Accounts = CalendarApplication.Instance.GetAccounts().OrderBy(a => AccountTypeFormatter.AccountTypeTitle(a.AccountType)).Select(a => new WidgetSettingsAccountVM()
            {
                AccountType = a.AccountType,
                AccountTitle = a.AccountDescription,
                AccountDescription = a.ProviderAccountEMail,
                Calendars = ((ICalendarAccount)a).Calendars.Where(c => c.Display).Select(c => new WidgetSettingsAccountVM.WidgetSettingsCalendarVM() { CalendarID = c.CalendarID, CalendarName = c.Name, ShowOnWidget = !c.HideOnWidget }).ToList(),
            }).ToList();
        }

        public async void OnBirthdayShowWidgetSelectedCommand(bool isChecked)
        {
            try
            {
                var newValue = isChecked;
                if (newValue != ShowBirthdays)
                {
                    ShowBirthdays = newValue;

                    await CalendarApplication.Instance.SetBirthdayHideOnWidget(!newValue);
                }
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }

        public ColorBlackWhiteVM TextColor
        {
            get
            {
                // The value is computed from WidgetSettings on every read; it is null if the
                // stored color is not in BlackWhiteColors.
                return BlackWhiteColors.FirstOrDefault(c => c.Value == WidgetSettings.Instance.TextColor);
            }
            set
            {
                if (value.Value != WidgetSettings.Instance.TextColor)
                {
                    WidgetSettings.Instance.TextColor = value.Value;
                    // There is no backing field, so the change notification has to be raised by
                    // hand after the setting is written; value must be non-null.
                    OnPropertyChanged(nameof(TextColor));
                    CalendarApplication.Instance.ScheduleManager.UpdateSchedulingNoWait();
                }
            }
        }

        public ColorBlackWhiteVM BackgroundColor
        {
            get
            {
                return BlackWhiteColors.FirstOrDefault(c => c.Value == WidgetSettings.Instance.BackgroundColor);
            }
            set
            {
                if (value.Value != WidgetSettings.Instance.BackgroundColor)
                {
                    WidgetSettings.Instance.BackgroundColor = value.Value;
                    OnPropertyChanged(nameof(BackgroundColor));
                    CalendarApplication.Instance.ScheduleManager.UpdateSchedulingNoWait();
                }
            }
        }

        public byte BackgroundOpacity
        {
            get
            {
                return WidgetSettings.Instance.BackgroundOpacity;
            }
            set
            {
                // The value is a byte, so opacity is limited to 0–255; an unchanged value skips
                // both the notification and the rescheduling.
                if (value != WidgetSettings.Instance.BackgroundOpacity)
                {
                    WidgetSettings.Instance.BackgroundOpacity = value;
                    OnPropertyChanged(nameof(BackgroundOpacity));
                    CalendarApplication.Instance.ScheduleManager.UpdateSchedulingNoWait();
                }
            }
        }

        public void OnSelectWidgetThemeCommand()
        {
            Show(new SelectWidgetThemeDialogVM(OnSelected));
        }

        public void OnSelected(SelectWidgetThemeDialogVM.WidgetThemeVM theme)
        {
            // Single throws if a theme uses a color missing from BlackWhiteColors. Assigning
            // through the properties means that only the values that actually changed are saved,
            // notified and rescheduled.
            TextColor = BlackWhiteColors.Single(c => c.Value == theme.TextColor);
            BackgroundColor = BlackWhiteColors.Single(c => c.Value == theme.BackgroundColor);
            BackgroundOpacity = theme.BackgroundOpacity;

            CloseDialog();
        }
    }
}
