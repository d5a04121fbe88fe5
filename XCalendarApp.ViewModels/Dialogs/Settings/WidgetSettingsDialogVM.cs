/*
 * Backs a widget settings dialog: the constructor loads calendar accounts through the Mediator and
 * shapes them into account and calendar items with per-calendar widget visibility, while the color
 * and opacity properties read and write WidgetSettings.Instance directly. Color and opacity
 * setters act only on a change, raising PropertyChanged and asking the ScheduleManager to update
 * scheduling without waiting. The birthday and per-calendar visibility toggles update a local flag
 * and then send a hide-on-widget command asynchronously, passing any exception to the fatal error
 * handler. A theme picked in a child dialog is applied through the same three setters.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Logging;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Extensions;
using PrideTia.Apps.ViewModels.Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.ApplicationControl.Commands.Settings;
using XCalendarApp.Common.Settings;
using XCalendarApp.Model.Data;
using XCalendarApp.Queries.Model;
using XCalendarApp.ViewModels.Widgets;

namespace XCalendarApp.ViewModels.Dialogs.Settings
{
	public class WidgetSettingsDialogVM : DialogVMBase
	{
		public string BirthdayText { get; private set; } = null;
		public bool ShowBirthdays { get; set; } = false;

		public List<WidgetSettingsAccountVM> Accounts { get; private set; } = null;

		/// <summary>
		/// Colors for text and background that are selectable by the user.
		/// This must contain all possible values for WidgetColors.
		/// </summary>
		public List<ColorBlackWhiteVM> BlackWhiteColors = new List<ColorBlackWhiteVM>
		{
			new ColorBlackWhiteVM { Value = WidgetColorBlackWhite.White },
			new ColorBlackWhiteVM { Value = WidgetColorBlackWhite.Black },
		};

		public WidgetSettingsDialogVM() : base()
		{
			Title = Localizer.GetString("WidgetSettings");

			this.BirthdayText = Localizer.GetString("Birthday");
			// The setting is stored as a hide flag, so it is inverted here for display, and the
			// command handler inverts it back.
			this.ShowBirthdays = !ApplicationSettings.Instance.HideBirthdaysOnWidget;

			var accounts = Mediator.Send<GetCalendarAccountsQuery, List<ICalendarAccount>>(new GetCalendarAccountsQuery());
			// Accounts are sorted by account type title; within each account only calendars whose
			// Display flag is set are listed, with ShowOnWidget the inverse of HideOnWidget.
			this.Accounts = accounts.OrderBy(a => a.AccountType.AccountTypeTitle()).Select(a =>
							new WidgetSettingsAccountVM()
							{
								AccountInfo = a.ToAccountInfo(),
								Calendars = a.Calendars.Where(c => c.Display).Select(c =>
														new WidgetSettingsAccountVM.WidgetSettingsCalendarVM()
														{
															CalendarID = c.CalendarID,
															CalendarName = c.Name,
															ShowOnWidget = !c.HideOnWidget,
														}).ToList(),
							}).ToList();
		}

		/// <summary>
		/// Because this is async void, failures cannot reach the caller, so the catch sends them to
		/// the fatal handler.
		/// </summary>
		public async void OnBirthdayShowWidgetSelectedCommand(bool isChecked)
		{
			try
			{
				var showOnWidget = isChecked;
				if (showOnWidget != ShowBirthdays)
				{
					// The local flag is set before the await, so the same value arriving again
					// while the command is pending is ignored.
					ShowBirthdays = showOnWidget;
					await Mediator.SendAsync(new SetBirthdayHideOnWidgetCommand
					{
						HideOnWidget = !showOnWidget,
					});
				}
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}

		public ColorBlackWhiteVM TextColor
		{
			get
			{
				// Returns null when the stored color is not in BlackWhiteColors.
				return BlackWhiteColors.FirstOrDefault(c => c.Value == WidgetSettings.Instance.TextColor);
			}
			set
			{ 
				// PropertyChanged is raised by hand because the value lives in WidgetSettings
				// rather than in a backing field.
				if (value.Value != WidgetSettings.Instance.TextColor)
				{
					WidgetSettings.Instance.TextColor = value.Value;
					OnPropertyChanged(nameof(TextColor));
					XDependencyService.Get<ScheduleManager>().UpdateSchedulingNoWait();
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
					XDependencyService.Get<ScheduleManager>().UpdateSchedulingNoWait();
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
				if (value != WidgetSettings.Instance.BackgroundOpacity)
				{
					WidgetSettings.Instance.BackgroundOpacity = value;
					OnPropertyChanged(nameof(BackgroundOpacity));
					XDependencyService.Get<ScheduleManager>().UpdateSchedulingNoWait();
				}
			}
		}


		public void OnSelectWidgetThemeCommand()
		{
			Show(new SelectWidgetThemeDialogVM(OnSelected));
		}

		public void OnSelected(SelectWidgetThemeDialogVM.WidgetThemeVM theme)
		{
			// Single throws if a theme color is missing from BlackWhiteColors; each setter applies
			// only the parts that differ, so a theme matching the current values triggers no
			// scheduling update.
			TextColor = BlackWhiteColors.Single(c => c.Value == theme.TextColor);
			BackgroundColor = BlackWhiteColors.Single(c => c.Value == theme.BackgroundColor);
			BackgroundOpacity = theme.BackgroundOpacity;

			this.CloseDialog();
		}

		public class ColorBlackWhiteVM
		{
			public WidgetColorBlackWhite Value { get; set; }

			/// <summary>
			/// Shows the localized string keyed by the enum name, so White looks up "White".
			/// </summary>
			public override string ToString() => Localizer.GetString(Value.ToString());
		}

		public class WidgetSettingsAccountVM
		{
			public IAccountInfo AccountInfo { get; set; } = null;
			public List<WidgetSettingsCalendarVM> Calendars { get; set; } = null;

			public class WidgetSettingsCalendarVM
			{
				public Guid CalendarID { get; set; }
				public string CalendarName { get; set; }
				public bool ShowOnWidget { get; set; }

				/// <summary>
				/// Same pattern as the birthday toggle, applied to this calendar's CalendarID; only
				/// this item's ShowOnWidget changes locally.
				/// </summary>
				public async void OnCalendarShowWidgetSelectedCommand(bool isChecked)
				{
					try
					{
						var showOnWidget = isChecked;
						if (showOnWidget != ShowOnWidget)
						{
							ShowOnWidget = showOnWidget;
							await Mediator.SendAsync(new SetCalendarHideOnWidgetCommand
							{
								CalendarID = CalendarID,
								HideOnWidget = !showOnWidget,
							});
						}
					}
					catch (Exception ex)
					{
						GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
					}
				}
			}
		}
	}
}
