/*
 * Builds a snapshot of color settings for the colors dialog: the birthday color, the color of each
 * calendar category, and the accounts with their displayed calendars and category IDs. The two
 * command methods write changes through CalendarApplication asynchronously. Each command compares
 * against the current value first so that reselecting the same color or category does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Settings;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.ApplicationControl;
using XCalendarApp.Native.ViewModels.Colors;
using XCalendarApp.Native.ViewModels.Themes;

namespace XCalendarApp.Native.ViewModels.Dialogs.Settings
{
	public class ColorSettingsDialogVM : DialogVMBase
	{
		public ColorSettingsDialogVM()
		{
			Title = Localizer.GetString("Colors");

			// Converts the stored birthday color ID into a color for display.
			SelectedBirthdayColor = CalendarColors.GetColor(ApplicationSettings.Instance.BirthdayColorID);
			BirthdayText = Localizer.GetString("Birthday");

			AppointmentTextColor = ThemeController.Instance.GetAppointmentTextColor();

			// One entry per calendar category, keyed by category ID, with its color from
			// CategoryColors; the view offers these as choices.
			AllCalendarColors = Category.GetAllCalendarCategories().Select(kvp => new ColorSettingsCategoryVM
			{
				CategoryID = kvp.Key,
				Color = CategoryColors.GetColor(kvp.Key),
			}).ToList();


			// Accounts are sorted by the localized account type title, and only calendars whose
			// Display flag is set are listed under each account.
			Accounts = CalendarApplication.Instance.GetAccounts().OrderBy(a => AccountTypeFormatter.AccountTypeTitle(a.AccountType)).Select(a => new ColorSettingsAccountVM
			{
				AccountType = a.AccountType,
				AccountTitle = a.AccountDescription,
				AccountDescription = a.ProviderAccountEMail,
				Calendars = ((ICalendarAccount)a).Calendars.Where(c => c.Display).Select(c => new ColorSettingsAccountVM.ColorSettingsCalendarVM
				{
					CalendarID = c.CalendarID,
					CalendarName = c.Name,
					CategoryID = c.CategoryID
				}).ToList()
			}).ToList();
		}

		public List<ColorSettingsCategoryVM> AllCalendarColors
		{
			get;
			private set;
		}

		public string BirthdayText
		{
			get;
			private set;
		}

		public XColor SelectedBirthdayColor
		{
			get;
			private set;
		}

		public List<ColorSettingsAccountVM> Accounts
		{
			get;
			private set;
		}

		public XColor AppointmentTextColor
		{
			get;
			set;
		}

		public class ColorSettingsCategoryVM
		{
			public int CategoryID
			{
				get;
				set;
			}

			public XColor Color
			{
				get;
				set;
			}
		}

		/// <summary>
		/// The handler is async void, so any exception, including one from the awaited save, is
		/// caught here and passed to the fatal handler instead of escaping.
		/// </summary>
		public async void OnBirthdayColorSelectedCommand(ColorSettingsCategoryVM selected)
		{
			try
			{
				// The selected category's color is mapped to a calendar color ID, then compared
				// with the birthday color ID that is already stored.
				var colorID = CalendarColors.GetColorID(selected.Color);
				if (Category.GetBirthdayColorID() != colorID)
				{
					// The displayed color is updated before the save is awaited.
					SelectedBirthdayColor = CalendarColors.GetColor(colorID);
					await CalendarApplication.Instance.SetBirthdayColor(colorID);
				}
			}
			catch (Exception e)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
			}
		}

		public class ColorSettingsAccountVM
		{
			public AccountType AccountType
			{
				get;
				set;
			}

			public string AccountTitle
			{
				get;
				set;
			}

			public string AccountDescription
			{
				get;
				set;
			}

			public List<ColorSettingsCalendarVM> Calendars
			{
				get;
				set;
			}

			public class ColorSettingsCalendarVM
			{
				public Guid CalendarID
				{
					get;
					set;
				}

				public string CalendarName
				{
					get;
					set;
				}

				public int CategoryID
				{
					get;
					set;
				}

				public async void OnCalendarCategorySelectedCommand(ColorSettingsCategoryVM selected)
				{
					try
					{
						if (selected.CategoryID != this.CategoryID)
						{
							// The local ID is set before awaiting, so a second identical selection
							// made during the save is skipped by the check above.
							this.CategoryID = selected.CategoryID;

							await CalendarApplication.Instance.SetCalendarCategoryID(CalendarID, selected.CategoryID);
						}
					}
					catch (Exception e)
					{
						GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
					}
				}
			}
		}
	}
}
