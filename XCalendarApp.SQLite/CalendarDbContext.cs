/*
 * Gives one database connection a set of typed repositories. Each property builds its repository
 * on first read from the context's SqlConnection and returns that same instance afterwards, so all
 * repositories from one context share the connection and any transaction begun on it. The context
 * owns the connection: once it is disposed, repositories already handed out still hold the closed
 * connection, and reading a property for a new one fails.
 */
using XCalendarApp.SQLite.Repositories;
using System.Runtime.CompilerServices;

namespace XCalendarApp.SQLite
{
    internal class CalendarDbContext: DbContext
    {
        /// <summary>
        /// Cached repositories, each null until its property is first read.
        /// </summary>
        private CIExpandedRepository? ciExpanded;
        private CIExpandedSettingsRepository? ciExpandedSettings;
        private AccountRepository? accounts;
        private CalendarRepository? calendars;
        private AppointmentItemRepository? appointmentItems;
        private ContactItemRepository? contactItems;

        /// <summary>
        /// Arguments pass straight to DbContext. When no caller is given, [CallerMemberName]
        /// supplies the calling member's name for the start and end trace entries.
        /// </summary>
        public CalendarDbContext(Database database, bool readOnly = false, bool create = false, [CallerMemberName] string? caller = null) : base (database, readOnly, create, caller)
        {
        }

        /// <summary>
        /// The lazy ??= pattern here is the same for every property below, so no connection work
        /// happens for repositories a caller never touches.
        /// </summary>
        public CIExpandedRepository CIExpanded
        {
            get
            {
                ciExpanded ??= new CIExpandedRepository(this.SqlConnection);
                return ciExpanded;
            }
        }

        public CIExpandedSettingsRepository CIExpandedSettings
        {
            get
            {
                ciExpandedSettings ??= new CIExpandedSettingsRepository(this.SqlConnection);
                return ciExpandedSettings;
            }
        }


        public AccountRepository Accounts
        {
            get
            {
                accounts ??= new AccountRepository(this.SqlConnection);
                return accounts;
            }
        }


        public CalendarRepository Calendars
        {
            get
            {
                calendars ??= new CalendarRepository(this.SqlConnection);
                return calendars;
            }
        }


        public AppointmentItemRepository AppointmentItems
        {
            get
            {
                appointmentItems ??= new AppointmentItemRepository(this.SqlConnection);
                return appointmentItems;
            }
        }

        public ContactItemRepository ContactItems
        {
            get
            {
                contactItems ??= new ContactItemRepository(this.SqlConnection);
                return contactItems;
            }
        }

    }
}
