/*
 * Brings the calendar application up in stages. Init writes first-run defaults, migrates the
 * database with the current settings and initialises the model with its data managers.
 * LoadAccounts asks the mediator for every stored account, builds each through the AccountFactory
 * and hands the whole list to the model in one call. PreloadAccounts asks each calendar account to
 * preload, off the calling thread. All three stages work on the same model, settings and mediator
 * given to the constructor.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Mediator;
using BraneLin.Apps.Common.Net.Settings;
using BraneLin.Apps.Common.Threading;
using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.Model;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.Common.Settings;
using XCalendarApp.ProviderBase;
using XCalendarApp.Queries;
using XCalendarApp.Queries.Model;
using XCalendarApp.SQLite;

namespace XCalendarApp.ApplicationControl
{
    public class CalendarApplicationStarter
    {
        private readonly Model.Model _model;
        private readonly AccountFactory _accountFactory;
        private readonly ApplicationSettings _applicationSettings;
        private readonly NetworkSettings _networkSettings;
        private readonly IMediator _mediator;

        public CalendarApplicationStarter(IModel model, AccountFactory accountFactory, ApplicationSettings applicationSettings, NetworkSettings networkSettings, IMediator mediator)
        {
            // The cast to the concrete Model.Model throws InvalidCastException if any other IModel
            // implementation is passed in, because Init and Load are called on the concrete type.
            _model = (Model.Model)model;
            _accountFactory = accountFactory;
            _applicationSettings = applicationSettings;
            _networkSettings = networkSettings;
            _mediator = mediator;
        }

        /// <summary>
        /// Each stage records a message on launchMessages when it completes, so the message log
        /// shows how far startup got.
        /// </summary>
        public void Init(TimeoutLogger launchMessages)
        {
            launchMessages.AddMessage("new CalendarApplication");

            // Defaults are written only on first startup, so values the user changed later are
            // kept. Reminder values are in minutes: 6 * 60 = 360 for birthdays and 12 * 60 = 720
            // for whole-day appointments. Sync intervals are also in minutes: 480 for CalDAV and
            // iCloud, 1440 for webcal.
            if (_applicationSettings.IsFirstStartup)
            {
                _applicationSettings.BirthdayReminderInMinutes = 6 * 60;
                _applicationSettings.DefaultAppointmentReminderInMinutes = 15;
                _applicationSettings.DefaultWholeDayAppointmentReminderInMinutes = 12 * 60;
                _applicationSettings.BackgroundSyncIntervalInMinutes = 0;
                _applicationSettings.CaldavBackgroundSyncIntervalInMinutes = 480;
                _applicationSettings.ICloudBackgroundSyncIntervalInMinutes = 480;
                _applicationSettings.WebcalBackgroundSyncIntervalInMinutes = 1440;
                _applicationSettings.ColorPalette = ColorPaletteType.Modern;
                _applicationSettings.ShowUnansweredInvites = true;
                _applicationSettings.UseNewCaldavAccountId = true;

                _networkSettings.HttpsOnly = true;
                _networkSettings.ValidateCertificates = true;
            }

            // Migration runs on every start, not only the first. It comes after the defaults so
            // that it receives the settings as just written.
            XDependencyService.Get<CalendarDatabase>().Migrate(_applicationSettings);
            launchMessages.AddMessage("CreateDatabaseStructure");

            // The model reads expanded items, invites and debug data through these managers once
            // the database exists.
            _model.Init(XDependencyService.Get<IExpandedDataManager>(), new InvitesDataManager(), new DebugDataManager());
            launchMessages.AddMessage("mModel.Init");
        }

        /// <summary>
        /// Accounts are built one at a time, each factory call awaited before the next, so the list
        /// keeps the query's order. The cast to IAccount throws if a built account does not
        /// implement it. The flag is passed through to the model unchanged.
        /// </summary>
        public async Task LoadAccounts(bool triggerDbChangedAfterLoadAccounts)
        {
            List<Queries.Views.AccountViewData> allAccounts = _mediator.Send<AllAccountsQuery, List<Queries.Views.AccountViewData>>(new AllAccountsQuery());
            List<Model.Data.IAccount> loadedAccounts = new List<Model.Data.IAccount>();
            foreach (Queries.Views.AccountViewData accountViewData in allAccounts)
            {
                Model.Data.ICalendarAccount account = await _accountFactory.GetAccount(accountViewData.AccountType, accountViewData.AccountId);
                loadedAccounts.Add((Model.Data.IAccount)account);
            }

            _model.Load(loadedAccounts, triggerDbChangedAfterLoadAccounts);
        }

        /// <summary>
        /// If the query or any Preload throws, the loop ends and later accounts are not preloaded.
        /// An exception that reaches the catch goes to GlobalExceptionHandler and is not rethrown
        /// to the caller.
        /// </summary>
        public async Task PreloadAccounts()
        {
            try
            {
                await ThreadHelper.RunInBackground(() =>
                {
                    List<Model.Data.ICalendarAccount> accounts = _mediator.Send<GetCalendarAccountsQuery, List<Model.Data.ICalendarAccount>>(new GetCalendarAccountsQuery());

                    foreach (Model.Data.ICalendarAccount account in accounts)
                    {
                        account.Preload();
                    }
                });
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
        }
    }
}
