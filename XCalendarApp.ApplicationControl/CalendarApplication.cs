/*
 * Acts as the app-wide entry point that UI code calls to reach the calendar model. Init creates
 * the single instance, which builds the model and its managers. On a main-process first start,
 * Init also writes default settings and creates the database structure before it initializes the
 * model. Most methods forward to the model. Methods that change calendar or account configuration
 * run inside SyncManager.RunSyncLockedAction and then refresh scheduling or badges. Appointment
 * edits write into the model first and then start a user-request sync for the affected calendar.
 * NewAppointment is a mutable IAppointment used to carry new, copied or moved appointment data
 * into the model.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CalDav.iCalendar;
using XCalendarApp.ApplicationControl.BackgroundTasks;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Logging;
using XCalendarApp.Common.Notifications;
using XCalendarApp.Common.Responsiveness;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Storage;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Recurrences;
using XCalendarApp.Model.Settings;
using XCalendarApp.ProviderBase;
using XCalendarApp.SQLite;
using XCalendarApp.SQLite.Entities;
using XCalendarApp.SQLite.Repositories;
using XCalendarApp.ICal;

namespace XCalendarApp.ApplicationControl
{
	public class CalendarApplication
	{
		#region Singleton

		/// <summary>
		/// Assigned only by Init, so Instance returns null until Init has run. A second Init call
		/// replaces the instance and its model with new ones.
		/// </summary>
		static CalendarApplication mInstance;
		public static CalendarApplication Instance
		{
			get { return mInstance; }
		}

		/// <summary>
		/// Private, so instances come only from Init. The model is built first because SyncManager
		/// receives it; the other managers are constructed without it.
		/// </summary>
		private CalendarApplication()
		{
			mModel = new Model.Model();

			SyncManager = new SyncManager(mModel);
			ScheduleManager = new ScheduleManager();
			BackgroundSyncTaskScheduler = new BackgroundSyncTaskScheduler();
			AccountFactory = new AccountFactory();
		}

		/// <summary>
		/// Each completed step is recorded in launchMessages. When isExtensionProces is true, the
		/// first-start defaults and database structure creation are skipped, but the model is still
		/// initialized.
		/// </summary>
		public static void Init(TimeoutLogger launchMessages, bool isExtensionProces)
		{
			mInstance = new CalendarApplication();
			launchMessages.AddMessage("new CalendarApplication");

            var settings = ApplicationSettings.Instance;

            InitColors(settings);

            if (!isExtensionProces)
            {
                // A FirstStartupDateTime still at DateTime.MinValue marks the first start. The
                // defaults are written once, and setting the date to today keeps this block from
                // running again. Reminders are set to 360 minutes (6 hours) for birthdays, 15
                // minutes for timed appointments and 720 minutes (12 hours) for whole-day ones;
                // the background sync interval is 0.
                if (settings.FirstStartupDateTime == DateTime.MinValue)
                {
                    settings.FirstStartupDateTime = DateTime.Today;
                    settings.BirthdayReminderInMinutes = 360; //6h vorher
                    settings.DefaultAppointmentReminderInMinutes = 15; //15 minuten
                    settings.DefaultWholeDayAppointmentReminderInMinutes = 720; // 12h vorher
                    settings.BackgroundSyncIntervalInMinutes = 0;
                    settings.ColorPalette = ColorPaletteType.Palette2; //Gewählt, um die aktuell besten Farben als Standard-Kategoriefarben anzugeben.
                }


                // Runs after the first-start defaults are written, so it receives settings that
                // already hold them.
                Database.CreateDatabaseStructure(settings);
                launchMessages.AddMessage("CreateDatabaseStructure");
            }

			// Runs after mInstance is assigned, in both main and extension processes.
			mInstance.mModel.Init(new ExpandedDataManager(), new InvitesDataManager(), new DebugDataManager());

			launchMessages.AddMessage("mModel.Init");
        }

        static void Signal_SignalReceived(object sender, EventArgs e)
        {
            //Wenn jemand ein Signal ändert muss die gesamte Oberfläche aktualisiert werden
            //Da Signale selten genutzt werden, brauchen wir ein so grobes Signal
            CalendarApplication.Instance.mModel.DatabaseContentChanged();
        }

		#endregion

		#region Properties
		public AccountFactory AccountFactory { get; private set; }
		public SyncManager SyncManager { get; private set; }
		public ScheduleManager ScheduleManager { get; private set; }
		public BackgroundSyncTaskScheduler BackgroundSyncTaskScheduler { get; private set; }
		Model.Model mModel;


		#endregion

		/// <summary>
		/// Marks the model's content as changed and resets IsSyncing to false, whatever its
		/// previous value.
		/// </summary>
		public void Resume()
		{
			mModel.DatabaseContentChanged();
			mModel.IsSyncing = false;
		}

		/// <summary>
		/// Pushes the stored birthday colour into Category so it is set before the model is
		/// initialized.
		/// </summary>
		static void InitColors(ApplicationSettings settings)
		{
			Category.SetBirthdayColorID(settings.BirthdayColorID);
		}

		#region Accounts

		/// <summary>
		/// The using block covers only the account read, so the unit of work is disposed before any
		/// await. Each row is resolved through AccountFactory.Instance rather than the
		/// AccountFactory property, one at a time and in the order returned. The resulting list,
		/// which is empty if the table is empty, goes to mModel.Load together with the flag.
		/// </summary>
		public async Task LoadAccounts(bool triggerDbChangedAfterLoadAccounts)
		{
			List<AccountEntity> dbAccounts;
			using (var uow = new UnitOfWork(true, false, "LoadAccounts"))
				dbAccounts = uow.Accounts.GetAll();

			var accounts = new List<IAccount>();

			foreach (var dbAccount in dbAccounts)
			{
				var account = await AccountFactory.Instance.GetAccount(dbAccount.AccountType, dbAccount.AccountID);
				accounts.Add(account);
			}

			mModel.Load(accounts, triggerDbChangedAfterLoadAccounts);
		}

		/// <summary>
		/// Preloads every calendar account on a background task. An exception from one account ends
		/// the loop, skipping the remaining accounts, and is reported to the global handler rather
		/// than rethrown.
		/// </summary>
		public async Task PreloadAccounts()
		{
			try
			{
				await ApplicationResponsiveness.RunInBackground(() =>
				{
					var calendarAccounts = GetCalendarAccounts();
					foreach (var item in calendarAccounts)
					{
						item.Preload();
					}
				} , "PreloadAccounts");
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedError(ex, "PreloadAccounts");
			}
		}

		public List<IAccount> GetAccounts()
		{
			return mModel.Accounts;
		}

		public List<ICalendarAccount> GetCalendarAccounts()
		{
            return mModel.CalendarAccounts;
		}

		public void AddNewAccount(ICalendarAccount account)
		{
			mModel.AddNewAccount(account);
		}

		/// <summary>
		/// The model removal runs under the sync lock; badges and scheduling are then recomputed so
		/// the removed account's invites and appointments no longer count.
		/// </summary>
		public async Task RemoveAccount(ICalendarAccount account)
		{
			//Zuerst muss der Sync angehalten werden um hohe Datenbanklast zu vermeiden
			//Und nicht gel\u00F6schte Termine im Model nicht wieder in die DB zu schreiben
			await SyncManager.RunSyncLockedAction(() => { mModel.RemoveAccount(account); });

			await UpdateBadges();
			await ScheduleManager.UpdateScheduling(CancellationToken.None);
		} 

		/// <summary>
		/// Unlike the category and widget setters below, this does not refresh scheduling
		/// afterwards.
		/// </summary>
		public async Task SetCalendarDisplay(Guid calendarID, bool newDisplay)
		{
			await SyncManager.RunSyncLockedAction(() => { mModel.SetCalendarDisplay(calendarID, newDisplay); });
		}

		public async Task SetCalendarCategoryID(Guid calendarID, int categoryID)
		{
			await SyncManager.RunSyncLockedAction(() => { mModel.SetCalendarCategoryID(calendarID, categoryID); });

			await ScheduleManager.UpdateScheduling(CancellationToken.None);
		}

		public async Task SetCalendarHideOnWidget(Guid calendarID, bool hideOnWidget)
		{
			await SyncManager.RunSyncLockedAction(() => { mModel.SetCalendarHideOnWidget(calendarID, hideOnWidget); });

			await ScheduleManager.UpdateScheduling(CancellationToken.None);
		} 

		/// <summary>
		/// Only a setting is changed here, so no sync lock is taken before scheduling is refreshed.
		/// </summary>
		public async Task SetBirthdayHideOnWidget(bool hideOnWidget)
		{
			ApplicationSettings.Instance.HideBirthdaysOnWidget = hideOnWidget;
			await ScheduleManager.UpdateScheduling(CancellationToken.None);
		}

		public async Task SetSyncBirthdays(Guid accountID, bool syncBirthdays)
		{
			await SyncManager.RunSyncLockedAction(() => { mModel.SetSyncBirthdays(accountID, syncBirthdays); });
		}


		#endregion

		public ViewSettings GetViewSettings()
		{
			return mModel.ViewSettings;
		}

		/// <summary>
		/// async void, so callers cannot await it and exceptions cannot reach them; every exception
		/// goes to the fatal handler. For example, maxMonths 3 moves the expanded start to three
		/// months before today's UTC date. The history is then reset under the sync lock, and a
		/// sync is started with no CalendarToSync set.
		/// </summary>
		public async void SetHistory(int maxMonths)
		{
			try
			{
				var settings = ApplicationSettings.Instance;
				settings.MaxHistoryDataInMonths = maxMonths;

				var target = UtcDateTime.Today.AddMonths(-settings.MaxHistoryDataInMonths);
				mModel.UpdateExpandedStartDateTime(target);

				//Alle pausieren und downloaden
				await SyncManager.RunSyncLockedAction(() => { mModel.ResetHistory(); });

				SyncManager.StartSync(new SyncParam(SyncReason.UserRequest));

			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, "SetHistory");
			}
		}


		public List<int> GetAllCalendarCategoryIDs()
		{
			return Category.GetAllCalendarCategoryIDs();
		}

		public List<int> GetUsedCategories()
		{
			return mModel.GetUsedCategories();
		}

		public ICalendarItem GetCalendarItem(UniqueModelID uniqueModelID)
		{
			return mModel.GetCalendarItem(uniqueModelID);
		}

		public ICalendarItem GetCalendarItemFromExpanded(UniqueModelID uniqueModelID)
		{
			return mModel.GetCalendarItemFromExpanded(uniqueModelID);
		}

		/// <summary>
		/// The background lambda writes into the captured local, which is returned only after the
		/// background work has completed.
		/// </summary>
		public async Task<ICalendarItem> GetCalendarItemAsync(UniqueModelID uniqueModelID)
		{
			ICalendarItem item = null;
			await ApplicationResponsiveness.RunInBackground(() => { item = GetCalendarItem(uniqueModelID); }, "GetCalendarItemAsync");
			return item;
		}

		/// <summary>
		/// Combines the series ID with the occurrence time to address one occurrence, then loads it
		/// like any other item.
		/// </summary>
		public async Task<ICalendarItem> GetCalendarItemOccurence(UniqueModelID uniqueModelID, TZDateTime dateTime)
		{
			uniqueModelID = new UniqueModelID(uniqueModelID, dateTime);
			return await GetCalendarItemAsync(uniqueModelID);
		}

		// Gets the appointment data for a newly created appointment, adding the duration to the start date/time 
		// and offsetting the start date/time to match the grid snapping.
		public NewAppointment GetNewAppointmentData(bool isWholeDay, TZDateTime startDateTime)
		{
			// A timed appointment gets one hour, so 14:30 becomes 14:30–15:30. For whole-day, that
			// end is replaced: 14:30 becomes midnight of that day, and the end becomes the next
			// midnight.
			var endDateTime = startDateTime.AddHours(1);
			if (isWholeDay)
			{
                startDateTime = startDateTime.Date;  //Immer nur Ganztagstermine auf Mitternacht anlegen, danach erlauben wir Verschiebungen mit ReorganizeTypes.MoveAppointmentByOneDay
                endDateTime = startDateTime.AddDays(1);
            }

            return new NewAppointment
			{
				StartDateTime = startDateTime,
				EndDateTime = endDateTime,								
				IsAllDay = isWholeDay,
				Subject = "",
				Location = "",
				Description = "",
				RecurrenceType = RecurrenceType.DEPRECATED_NoRecurrence
			};
		}

        /// <summary>
        /// Both iCalendar times are converted with the default time zone's Olson ID. The
        /// appointment is treated as all-day only when both converted values have TimeZoneId 0.
        /// </summary>
        public NewAppointment GetNewAppointmentData(Event vEvent)
        {
            var start = vEvent.Start.CalendarDateTimeToTZ(AppTimeZone.Instance.DefaultTimeZone.DefaultOlsonId);
            var end = vEvent.End.CalendarDateTimeToTZ(AppTimeZone.Instance.DefaultTimeZone.DefaultOlsonId);            

            return new NewAppointment
            {
                StartDateTime = start,
                EndDateTime = end,
                IsAllDay = start.TimeZoneId == 0 && end.TimeZoneId == 0,
                Subject = vEvent.Summary,
                Location = vEvent.Location,
                Description = vEvent.Description,
                RecurrenceType = RecurrenceType.DEPRECATED_NoRecurrence
            };
        }


        /// <summary>
        /// Produces a standalone duplicate. The category is the appointment's own category if one
        /// is set, otherwise the calendar's. The reminder flag in Enabled is carried over only if
        /// the source has it; the remaining flags are set for every copy.
        /// </summary>
        public IAppointment CopyAppointment(IAppointment appointment)
		{
            var newAppointment = CopyAppointmentFields(appointment);

            newAppointment.Calendar = appointment.Calendar;
            newAppointment.AccountID = appointment.AccountID;
            newAppointment.IsRecurrence = appointment.IsRecurrence;

            newAppointment.CategoryID = appointment.AppointmentCategoryID.HasValue ? appointment.AppointmentCategoryID.Value : appointment.Calendar.CategoryID;

            if (appointment.Enabled.IsSet(AppointmentSupportedType.ReminderMinutesBeforeStart))
            {
                newAppointment.Enabled = newAppointment.Enabled.Set(AppointmentSupportedType.ReminderMinutesBeforeStart);
            }

            newAppointment.Enabled = newAppointment.Enabled.Set(AppointmentSupportedType.Category);
            newAppointment.Enabled = newAppointment.Enabled.Set(AppointmentSupportedType.Subject);
            newAppointment.Enabled = newAppointment.Enabled.Set(AppointmentSupportedType.VisibilitySetToPrivateImplemented);
            newAppointment.Enabled = newAppointment.Enabled.Set(AppointmentSupportedType.Location);
            newAppointment.Enabled = newAppointment.Enabled.Set(AppointmentSupportedType.Description);
            newAppointment.Enabled = newAppointment.Enabled.Set(AppointmentSupportedType.Timing);
            newAppointment.Enabled = newAppointment.Enabled.Set(AppointmentSupportedType.GoogleVideoCall);
            newAppointment.Enabled = newAppointment.Enabled.Set(AppointmentSupportedType.Exchange10VideoCall);

            newAppointment.Enabled = newAppointment.Enabled.Set(AppointmentSupportedType.RecurrenceRuleRRULETypeImplemented);

            //Organisator/Teilnehmer lassen sich nicht kopieren, da sie einen Termin im Exchange angehängt haben würden obwohl nur ein weiterer Termin gewünscht ist

            return newAppointment;
		}

        /// <summary>
        /// Builds the moved version of an appointment. Whole-day to whole-day keeps the original
        /// span, so a two-day event stays two days. Timed to whole-day becomes one day, and
        /// whole-day to timed becomes one hour. Timed to timed keeps the duration, so 09:00–10:30
        /// dropped at 14:00 becomes 14:00–15:30. CategoryID is copied unchanged, unlike the
        /// overload above.
        /// </summary>
        public IAppointment CopyAppointment(IAppointment original, bool newIsWholeDay, TZDateTime newStartDateTime)
        {
            var newAppointment = CopyAppointmentFields(original);

            newAppointment.Calendar = original.Calendar;
            newAppointment.AccountID = original.AccountID;
            newAppointment.IsRecurrence = original.IsRecurrence;
            newAppointment.CategoryID = original.CategoryID;

            newAppointment.IsAllDay = newIsWholeDay;
            if (newIsWholeDay)
            {
                newAppointment.StartDateTime = newStartDateTime.ToAllDay();
                if (original.IsAllDay)
                {
                    newAppointment.EndDateTime = newAppointment.StartDateTime.Add(original.EndDateTime - original.StartDateTime);
                }
                else
                {
                    newAppointment.EndDateTime = newAppointment.StartDateTime.AddDays(1);
                }
            }
            else
            {
                newAppointment.StartDateTime = newStartDateTime;
                if (original.IsAllDay)
                {
                    newAppointment.EndDateTime = newAppointment.StartDateTime.AddHours(1);
                }
                else
                {
                    newAppointment.EndDateTime = newAppointment.StartDateTime.Add(original.EndDateTime - original.StartDateTime);
                }
            }

            return newAppointment;
        }

        /// <summary>
        /// CalendarItemType is always Appointment. The organizer and invitees are rebuilt as new
        /// MeetingPerson objects carrying only display name and email, so later edits do not touch
        /// the source. Invitees is enumerated, so the source must supply a non-null list. Calendar,
        /// AccountID, Enabled and UniqueModelID are left for the caller to set.
        /// </summary>
        private NewAppointment CopyAppointmentFields(IAppointmentFields appointment)
        {
            var newAppointment = new NewAppointment
            {
                StartDateTime = appointment.StartDateTime,
                EndDateTime = appointment.EndDateTime,
                IsAllDay = appointment.IsAllDay,
                Subject = appointment.Subject,
                Location = appointment.Location,
                Description = appointment.Description,
                ReminderMinutesBeforeStart = appointment.ReminderMinutesBeforeStart,
                AppointmentCategoryID = appointment.AppointmentCategoryID,
                CalendarItemType = CalendarItemType.Appointment,
                IsMeeting = appointment.IsMeeting,
                MeetingUrl = appointment.MeetingUrl,
                RecurrenceType = appointment.RecurrenceType,
                RecurrenceInfo = appointment.RecurrenceInfo,
                IsUserOrganizer = appointment.IsUserOrganizer,
                Invitees = new List<MeetingPerson>()
            };

            if (appointment.Organizer != null)
            {
                newAppointment.Organizer = new MeetingPerson
                {
                    DisplayName = appointment.Organizer.DisplayName,
                    EmailAddress = appointment.Organizer.EmailAddress
                };
            }

            foreach (var invitee in appointment.Invitees)
            {
                var newInvitee = new MeetingPerson
                {
                    DisplayName = invitee.DisplayName,
                    EmailAddress = invitee.EmailAddress
                };

                newAppointment.Invitees.Add(newInvitee);
            }

            return newAppointment;
        }


		public bool IsOccurrenceOverlappingOther(IAppointment appointment)
		{
			return false;
		}


		/// <summary>
		/// IsNew selects add or update. For an update, the ID passed in is returned unchanged.
		/// </summary>
		public UniqueModelID SaveAppointment(SaveAppointmentData appointment)
		{
            UniqueModelID uniqueModelID;
			if (appointment.IsNew)
			{
				uniqueModelID = SaveNewAppointment(appointment, appointment.Calendar);
			}
			else
			{
				SaveExistingAppointment(appointment, appointment.UniqueModelID, appointment.Calendar);
                uniqueModelID = appointment.UniqueModelID;
			}

            return uniqueModelID;
		}

        /// <summary>
        /// The model assigns the new ID through the out parameter. The sync starts only after the
        /// item is in the model and is limited to the target calendar.
        /// </summary>
        public UniqueModelID SaveNewAppointment(IAppointmentFields appointment, ICalendar calendar)
		{
            UniqueModelID uniqueModelID;
            mModel.AddAppointment(calendar, appointment, out uniqueModelID);
            SyncManager.StartSync(new SyncParam(SyncReason.UserRequest) { CalendarToSync = calendar });
            return uniqueModelID;
        }

        public void SaveExistingAppointment(IAppointmentFields appointment, UniqueModelID uniqueModelID, ICalendar calendar)
        {
            mModel.UpdateAppointment(uniqueModelID, appointment, null);
            SyncManager.StartSync(new SyncParam(SyncReason.UserRequest) { CalendarToSync = calendar });
        }

        /// <summary>
        /// The copy carries the new timing but is saved under the original's UniqueModelID, so the
        /// existing appointment is updated instead of a second one being created.
        /// </summary>
        public void MoveAppointment(IAppointment appointment, bool targetIsWholeDay, TZDateTime targetStartDateTime)
		{
			var movedAppointment = CopyAppointment(appointment, targetIsWholeDay, targetStartDateTime);

			SaveExistingAppointment(movedAppointment, appointment.UniqueModelID, appointment.Calendar);			
		}

		/// <summary>
		/// A null UniqueModelID skips the model deletion. Model errors are reported, not rethrown.
		/// The sync for the calendar starts in every case, including after a failure.
		/// </summary>
		public void DeleteAppointment(IAppointment appointment)
		{
			try
			{
				if (appointment.UniqueModelID != null)
				    mModel.DeleteAppointment(appointment.UniqueModelID);
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedError(ex, "DeleteAppointment");
			}

			SyncManager.StartSync(new SyncParam(SyncReason.UserRequest) { CalendarToSync = appointment.Calendar });
		}

		/// <summary>
		/// Follows the same steps as DeleteAppointment; only the name reported to the error handler
		/// differs.
		/// </summary>
		public void DeleteAppointmentFromExternalProvider(IAppointment appointment)
		{
			try
			{
				if (appointment.UniqueModelID != null)
					mModel.DeleteAppointment(appointment.UniqueModelID);
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedError(ex, "DeleteAppointmentFromExternalProvider");
			}

			SyncManager.StartSync(new SyncParam(SyncReason.UserRequest) { CalendarToSync = appointment.Calendar });
		}

		/// <summary>
		/// The model returns the affected appointment; when it returns null, no sync is started.
		/// </summary>
		public void SetAppointmentStatus(UniqueModelID uniqueModelID, RsvpType rsvpType) //5532a
		{
			var appointment = mModel.SetAppointmentStatus(uniqueModelID, rsvpType);

			if (appointment != null)  
				SyncManager.StartSync(new SyncParam(SyncReason.UserRequest) { CalendarToSync = appointment.Calendar }); //5532a
		}

		public async Task<List<MeetingPerson>> SearchMeetingContacts(Guid preferredCalendarID, string searchText, int maxResults)
		{
			return await mModel.SearchMeetingContacts(preferredCalendarID, searchText, maxResults);
		}

		/// <summary>
		/// The colour goes to Category before it is stored, so if Category rejects the value, the
		/// setting is not written.
		/// </summary>
		public async Task SetBirthdayColor(int colorID)
		{
			Category.SetBirthdayColorID(colorID); //Prüft den Wertebereich
			ApplicationSettings.Instance.BirthdayColorID = colorID;

			await ScheduleManager.UpdateScheduling(CancellationToken.None);
		}

		public async Task RegisterDevice()
		{
			NotificationServerClient client = new NotificationServerClient();
			await client.RegisterDevice();
		}

		/// <summary>
		/// Runs the badge update on a background task. UpdateBadgesEx catches its own errors, so
		/// awaiting this does not surface them.
		/// </summary>
		public async Task UpdateBadges()
		{
			await ApplicationResponsiveness.RunInBackground(() => { UpdateBadgesEx(); }, "UpdateBadges");
		}

		/// <summary>
		/// Gets the count of unanswered invites from the model and passes it to the platform badge
		/// manager resolved through XDependencyService.
		/// </summary>
		private void UpdateBadgesEx()
		{
			try
			{
				Logger.LogDebug(XCalendarApp.Common.Logging.Module.BadgeUpdate, "Start UpdateBadges");
				var invitesUnansweredCount = mModel.GetInvitesUnansweredCount();
				var badgeManager = XDependencyService.Get<BackgroundTasks.Interfaces.IXBadgeManager>();
				badgeManager.SetBadgeCount(invitesUnansweredCount);
				Logger.LogDebug(XCalendarApp.Common.Logging.Module.BadgeUpdate, "End UpdateBadges");
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedError(ex, "UpdateBadgesEx");
			}
		}

		public string GetAppointmentDebugData(UniqueModelID uniqueModelId)
		{
			return mModel.GetAppointmentDebugData(uniqueModelId);
		}

		public string GetCalendarDebugData(Guid calendarID)
		{
			return mModel.GetCalendarDebugData(calendarID);
		}

		public string GetAccountDebugData(Guid accountID)
		{
            return mModel.GetAccountDebugData(accountID);
        }

		/// <summary>
		/// Returns at most 4 suggestions, as does GetLocationSuggestions.
		/// </summary>
		public async Task<List<string>> GetSubjectSuggestions(string searchText)
		{
			return await mModel.GetSubjectSuggestions(searchText, 4);
		}

        public async Task<List<string>> GetLocationSuggestions(string searchText)
        {
            return await mModel.GetLocationSuggestions(searchText, 4);
        }

        /// <summary>
        /// Exposes the model as IModel.
        /// </summary>
        public IModel GetModel() //Für Unit Tests
        {
            return mModel;
        }
    }


	/// <summary>
	/// AppStartDateTime and AppEndDateTime are computed from StartDateTime and EndDateTime on every
	/// read, so they follow later changes to those values.
	/// </summary>
	public class NewAppointment : IAppointment
	{
		public string Subject { get; set; }
		public TZDateTime StartDateTime { get; set; }
		public TZDateTime EndDateTime { get; set; }
		public AppDateTime AppStartDateTime { get { return StartDateTime.ToAppDateTime(); } }
		public AppDateTime AppEndDateTime { get { return EndDateTime.ToAppDateTime(); } }
		public bool IsAllDay { get; set; }
		public string Location { get; set; }
		public string Description { get; set; }
		public Guid AccountID { get; set; }
		public int? AppointmentCategoryID { get; set; }
		public ICalendar Calendar { get; set; }
		public CalendarItemType CalendarItemType { get; set; }
		public int CategoryID { get; set; }
		public AppointmentSupportedType Enabled { get; set; }
		public List<MeetingPerson> Invitees { get; set; }

		public bool IsMeeting { get; set; } //Für Termine erstmal als Meeting anlegen (X 5351)

		public string MeetingUrl { get; set; } //5995 Video Call
		public bool IsRecurrence { get; set; }
		public bool IsUserOrganizer { get; set; }
		public MeetingPerson Organizer { get; set; }
		public string ReadOnlyReason { get; set; }
		public TZDateTime? RecurrenceEndDate { get; set; }
		public RecurrenceInfo RecurrenceInfo { get; set; }
		public UniqueModelID RecurrenceSeriesId { get; set; }
		public RecurrenceType RecurrenceType { get; set; }
		public int? ReminderMinutesBeforeStart { get; set; }
		public RsvpType RsvpStatus { get; set; }
		public SyncOperation SyncOperation { get; set; }
		public AppointmentSyncStatus SyncStatus { get; set; }
		public string SyncStatusMessage { get; set; }
		public UniqueModelID UniqueModelID { get; set; }
		public string Url { get; set; }

		public string GetRecurrenceDebugData()
		{
			throw XCalendarApp.Common.ExceptionHandling.ExceptionCreator.CreateNotImplementedException("GetRecurrenceDebugData");
		}

		public bool IsInDateRange(UtcDateTime startDate, UtcDateTime endDate)
		{
			throw XCalendarApp.Common.ExceptionHandling.ExceptionCreator.CreateNotImplementedException("IsInDateRange");
		}
	}
}
