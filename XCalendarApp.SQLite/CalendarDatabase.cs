/*
 * Locates the app's SQLite database through the base Database and checks or builds its schema.
 * ExistsAndCorrect opens a short-lived context and reports whether the Account table is there, and
 * treats a SQLite error as a missing database. Migrate opens a writable unit of work that may
 * create the file. If Account is absent, it creates every table in one transaction.
 */
using BraneLin.Apps.Common.Files;

namespace XCalendarApp.SQLite
{
    public class CalendarDatabase : Database
    {
        public CalendarDatabase(IFileHelper fileHelper) : base(fileHelper, "DallaLin.db")
        {
        }


        public bool ExistsAndCorrect()
        {
            try
            {
                // The context opens writable but without the create flag, so this check never
                // makes a new file, and an open or query failure lands in the catch below.
                using var dbContext = new CalendarDbContext(this);

                return dbContext.Accounts.TableExists();
            }
            catch (global::SQLite.SQLiteException)
            {
                return false;
            }
        }


        public void Migrate(XCalendarApp.Common.Settings.ApplicationSettings applicationSettings)
        {
            // readOnly is false and create is true, so the file is made if absent, and the
            // connection closes when the method returns.
            using var unitOfWork = new UnitOfWork(this, false, true);

            var dbContext = unitOfWork.DbContext;


            // Account stands for the whole schema: when it exists, nothing is created here, even
            // if other tables are absent.
            if (!dbContext.Accounts.TableExists())
            {
                using (var transaction = unitOfWork.StartTransaction())
                {
                    dbContext.Accounts.CreateTable();
                    dbContext.Calendars.CreateTable();
                    dbContext.AppointmentItems.CreateTable();
                    dbContext.ContactItems.CreateTable();
                    dbContext.CIExpanded.CreateTable();
                    // The settings table also receives its seed row, dated MaxHistoryDataInMonths
                    // months before today.
                    dbContext.CIExpandedSettings.CreateTable(applicationSettings.MaxHistoryDataInMonths);

                    // Without this call, disposing the transaction at the end of the using block
                    // rolls back every table created above.
                    transaction.Commit();
                }
            }
        }

    }
}
