/*
 * Wraps an account and one of its calendars for display. The identifier, name, account type and
 * account name are read live from the wrapped objects on each access.
 */
using System;
using XCalendarApp.Common.Colors;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Native.ViewModels.Colors;

namespace XCalendarApp.Native.ViewModels.Common
{
    public class CalendarVM
    {
        public CalendarVM(IAccount account, ICalendar calendar)
        {
            this.Account = account;
            this.Calendar = calendar;
            // The colour is looked up once from the calendar's CategoryID at construction, so
            // later category changes on the calendar are not reflected.
            this.CalendarColor = CategoryColors.GetColor(calendar.CategoryID);
        }

        public Guid CalendarID
        {
            get
            {
                return this.Calendar.CalendarID;
            }
        }

        public string CalendarName
        {
            get
            {
                return this.Calendar.Name;
            }
        }

        public AccountType AccountType
        {
            get
            {
                return this.Account.AccountType;
            }
        }

        /// <summary>
        /// Shows the provider account e-mail as the account's name.
        /// </summary>
        public string AccountName
        {
            get
            {
                return this.Account.ProviderAccountEMail;
            }
        }

        public XColor CalendarColor { get; private set; }

        internal IAccount Account { get; set; }

        internal ICalendar Calendar { get; set; }
    }
}
