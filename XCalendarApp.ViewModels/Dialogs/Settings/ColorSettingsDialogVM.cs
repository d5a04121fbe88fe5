/*
 * Backs the color-settings dialog. The constructor takes a snapshot of the birthday color, the
 * appointment text color, one entry per calendar category with its color, and, for each account
 * ordered by account-type title, its displayed calendars with their category IDs. Picking a
 * birthday color or a calendar's category updates the local model and sends a mediator command,
 * but only when the value differs from the current one. Both handlers are async void and route any
 * exception to the global fatal handler, because no caller can await them.
 */
using BraneLin.Apps.Common.Drawing;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Mediator;
using BraneLin.Apps.Common.DependencyServices;
using PrideTia.Apps.ViewModels.Dialogs;
using System.Linq;
using XCalendarApp.ApplicationControl.Commands.Settings;
using XCalendarApp.Common.Settings;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Queries.Model;
using XCalendarApp.ViewModels.Colors;
using XCalendarApp.ViewModels.Themes;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Extensions;

namespace XCalendarApp.ViewModels.Dialogs.Settings
{
    public class ColorSettingsDialogVM : DialogVMBase
    {
        public List<ColorSettingsCategoryVM> AllCalendarColors { get; private set; }

        public string BirthdayText { get; private set; }

        public Color SelectedBirthdayColor { get; private set; }

        public List<ColorSettingsAccountVM> Accounts { get; private set; }

        public Color AppointmentTextColor { get; set; }

        public ColorSettingsDialogVM()
        {
            Title = Localizer.GetString("Colors");
            SelectedBirthdayColor = CalendarColors.GetColor(ApplicationSettings.Instance.BirthdayColorID);
            BirthdayText = Localizer.GetString("Birthday");
            AppointmentTextColor = ThemeController.Instance.GetAppointmentTextColor();

            // Each category becomes an entry pairing the pair's key, the category ID, with the
            // color CategoryColors maps it to. These entries are the choices offered to both
            // selection handlers.
            AllCalendarColors = XDependencyService.Get<Categories>().GetAllCalendarCategories()
                .Select(kvp => new ColorSettingsCategoryVM()
                {
                    CategoryID = kvp.Key,
                    Color = CategoryColors.GetColor(kvp.Key)
                }).ToList();

            var accounts = Mediator.Send<XCalendarApp.Queries.Model.GetAccountsQuery, List<XCalendarApp.Model.Data.IAccount>>(new GetAccountsQuery());
            // Every account must implement both IBaseAccount and ICalendarAccount, or the casts
            // throw. Calendars whose Display flag is false are left out.
            this.Accounts = accounts
                .OrderBy(a => AccountTypeFormatter.AccountTypeTitle(((IBaseAccount)a).AccountType))
                .Select(a => new ColorSettingsAccountVM()
                {
                    AccountInfo = ((IBaseAccount)a).ToAccountInfo(),
                    Calendars = ((ICalendarAccount)a).Calendars
                     .Where(c => c.Display)
                     .Select(c => new ColorSettingsAccountVM.ColorSettingsCalendarVM()
                     {
                         CalendarID = c.CalendarID,
                         CalendarName = c.Name,
                         CategoryID = c.CategoryID,
                     })
                     .ToList()
                }).ToList();

        }

        public async void OnBirthdayColorSelectedCommand(ColorSettingsCategoryVM selected)
        {
            try
            {
                // The chosen color is turned into a color ID and compared with the current
                // birthday ID from Categories. SelectedBirthdayColor is then rebuilt from that ID
                // rather than taken straight from the selection.
                int newBirthdayID = CalendarColors.GetColorID(selected.Color);
                if (XDependencyService.Get<Categories>().GetBirthdayColorID() != newBirthdayID)
                {
                    SelectedBirthdayColor = CalendarColors.GetColor(newBirthdayID);
                    await Mediator.SendAsync<SetBirthdayColorCommand>(
                        new SetBirthdayColorCommand() { ColorID = newBirthdayID });
                }
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        /// <summary>
        /// Pairs a category ID with its display color. The dialog uses it both for the category
        /// list and as the argument of the selection handlers.
        /// </summary>
        public class ColorSettingsCategoryVM
        {
            public int CategoryID { get; set; }

            public Color Color { get; set; }
        }

        public class ColorSettingsAccountVM
        {
            public IAccountInfo AccountInfo { get; set; }

            public List<ColorSettingsCalendarVM> Calendars { get; set; }

            public class ColorSettingsCalendarVM
            {
                public Guid CalendarID { get; set; }

                public string CalendarName { get; set; }

                public int CategoryID { get; set; }

                public async void OnCalendarCategorySelectedCommand(ColorSettingsCategoryVM selected)
                {
                    try
                    {
                        // The local CategoryID is updated before the command is sent. It already
                        // shows the new value while the send is pending, and it stays changed if
                        // the send fails.
                        if (selected.CategoryID != this.CategoryID)
                        {
                            this.CategoryID = selected.CategoryID;
                            await Mediator.SendAsync<SetCalendarCategoryIDCommand>(
                                new SetCalendarCategoryIDCommand() { CalendarID = this.CalendarID, CategoryID = selected.CategoryID });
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
