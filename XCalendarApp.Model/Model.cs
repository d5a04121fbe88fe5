/*
 * Model holds the in-memory account list and is the entry point through which callers sync, edit
 * appointments and query calendar items. Queries go to the expanded-data, invites and debug
 * managers passed to Init, while edits go to the account that owns the calendar or appointment.
 * Every change ends by raising ModelUpdated with the range it touched. Sync, add and update also
 * push the expansion end date forward, and widen that range to All when they do. Accounts stays
 * null until Init or Load assigns it, so account operations need one of those first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Reflection;
using System.ComponentModel;
using System.Threading;
using XCalendarApp.Common;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Logging;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Common.Responsiveness;
using XCalendarApp.Common.Net;
using XCalendarApp.Model.InvitesData;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.Model.Settings;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Model.Updates;
using XCalendarApp.Model.DebugData;
using BraneLin.Apps.Common.DependencyServices;
using PrideTia.Apps.Model.Domain.Sync;
using Localizer = XCalendarApp.Common.Localizer;
using Module = XCalendarApp.Common.Logging.Module;

namespace XCalendarApp.Model
{

  public class Model : IModel, INotifyPropertyChanged
  {
    /// <summary>
    /// Backing field for IsSyncing; assign through the property so the change events fire.
    /// </summary>
    protected bool mIsSyncing;

    public event EventHandler CalendarColorChanged;
    public event EventHandler<ModelUpdateEventArgs> ModelUpdated;
    public event PropertyChangedEventHandler PropertyChanged;
    public event EventHandler SyncStatusChanged;

    private IExpandedDataManager mExpandedDataManager;
    private IInvitesDataManager mInvitesDataManager;
    private IDebugDataManager mDebugDataManager;
    public List<IAccount> Accounts { get; protected set; }

    /// <summary>
    /// Builds a new filtered list on every read, so loops over it walk a snapshot; accounts that
    /// are not ICalendarAccount are invisible to lookups, edits, search and expansion.
    /// </summary>
    public List<ICalendarAccount> CalendarAccounts { get { return Accounts.Where(a => a is ICalendarAccount).Cast<ICalendarAccount>().ToList(); } }
    public ViewSettings ViewSettings { get; protected set; }

    public bool IsSyncing
    {
      get { return mIsSyncing; }
      set
      {
        // Events fire only on a real change, so setting the same value twice raises nothing.
        if (mIsSyncing != value)
        {
          mIsSyncing = value;
          if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs("IsSyncing"));
          if (SyncStatusChanged != null)
            SyncStatusChanged(this, EventArgs.Empty);
        }
      }
    }


    public Model()
    {
      this.ViewSettings = new ViewSettings(ApplicationSettings.Instance.ExcludedCategories);
    }

    public void AddNewAccount(ICalendarAccount account)
    {
      // A duplicate means the same AccountType and ProviderAccountID; the check runs before Init,
      // so a rejected account is neither initialised nor added.
      if (Accounts.Any(a => account.AccountType == a.AccountType && account.ProviderAccountID == a.ProviderAccountID))
        throw new Exception(Localizer.GetString("AccountExists"));

      account.Init();
      this.Accounts.Add(account);
    }

    public void RemoveAccount(ICalendarAccount account)
    {
      // Remove runs on the account even when it is not in the list; the list removal is guarded,
      // and a full update is raised either way.
      account.Remove();
      if (Accounts.Contains(account))
        Accounts.Remove(account);

      UpdateRange updateRange = UpdateRange.All;
      OnModelUpdated(updateRange);
    }



    public void Init(IExpandedDataManager expandedDataManager, IInvitesDataManager invitesDataManager, IDebugDataManager debugDataManager)
    {
      mExpandedDataManager = expandedDataManager;
      mInvitesDataManager = invitesDataManager;
      mDebugDataManager = debugDataManager;
      // Replaces Accounts with an empty list, discarding anything already loaded.
      this.Accounts = new List<IAccount>();
    }

    public void Load(List<IAccount> accounts, bool triggerDatabaseContentChanged)
    {
      // Every supplied account gets Init; a full ModelUpdated is raised only when the caller asks
      // for it.
      this.Accounts = accounts;

      foreach (var account in this.Accounts)
      {
        account.Init();
      }

      if (triggerDatabaseContentChanged)
        DatabaseContentChanged();
    }

    public void DatabaseContentChanged()
    {
      UpdateRange updateRange = UpdateRange.All;
      OnModelUpdated(updateRange);
    }

    #region Sync

    public async Task<AllSyncResults> Sync(CancellationToken cancellationToken, SyncParam syncParam)
    {
      try
      {
        // A given calendar overrides AccountToSync with its owning account; if no calendar account
        // owns it, AccountToSync becomes null and ExecuteSync then syncs every account.
        if (syncParam.CalendarToSync != null)
          syncParam.AccountToSync = GetAccount(syncParam.CalendarToSync);

        return await ExecuteSync(cancellationToken, syncParam);
      }
      catch (Exception ex)
      {
        // Errors go to the fatal handler and the method returns null, so callers must expect a
        // null result.
        GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
      }

      return null;
    }

    private async Task<AllSyncResults> ExecuteSync(CancellationToken cancellationToken, SyncParam syncParam)
    {
      // An early cancellation returns at once with Cancelled, without touching IsSyncing or
      // raising events.
      if (cancellationToken.IsCancellationRequested)
        return new AllSyncResults { AllSyncResultCode = SyncResultCode.Cancelled };

      Logger.LogInfo(Module.Synchronisation, "Model.ExecuteSync Start");

      using (Logger.LogTime(Module.Model, "ExecuteSync"))
      {
        try
        {
          IsSyncing = true;

          AllSyncResults allSyncResults = new AllSyncResults();
          try
          {
            // Check if network available
            NetworkConnection.CheckNetworkAvailable();

            // Sync all accounts
            List<Task<AccountSyncResult>> currentSyncTasks = new List<Task<AccountSyncResult>>();
            // Each selected account's sync is started before any is awaited, so they run
            // concurrently; ToList keeps the loop stable if Accounts changes meanwhile.
            foreach (var account in Accounts.ToList())
            {
              if (syncParam.AccountToSync == null || account == syncParam.AccountToSync)
              {
                Task<AccountSyncResult> accountSyncTask = null;
                accountSyncTask = account.Sync(cancellationToken, syncParam);
                currentSyncTasks.Add(accountSyncTask);
              }
            }

            // Results are collected in start order; if one task throws, the later results are not
            // added and the general catch records a SyncAll error instead.
            foreach (var syncTask in currentSyncTasks)
            {
              AccountSyncResult accountSyncResult = await syncTask;
              allSyncResults.AddAccountSyncResult(accountSyncResult);
            }
          }
          catch (NoNetworkAvailableException)
          {
            // A failed network check skips every account sync and only sets the result code.
            allSyncResults.AllSyncResultCode = SyncResultCode.NoNetwork;
          }
          catch (NoInternetAvailableException)
          {
            allSyncResults.AllSyncResultCode = SyncResultCode.NoInternet;
          }
          catch (Exception ex)
          {
            allSyncResults.AddError(null, ex, SyncAction.SyncAll);
            Logger.LogError(ex);
          }

          // Update Expanded data 
          try
          {
            // Runs even after network or sync failures, so the expanded window can still grow on
            // an offline sync.
            UtcDateTime newEndDateTime = mExpandedDataManager.GetNewEndDateTime();
            if (UpdateExpansionRange(newEndDateTime))
              allSyncResults.UpdateRange = UpdateRange.All;
          }
          catch (Exception ex)
          {
            GlobalExceptionHandler.HandleUnexpectedError(ex);
          }

          // Check if operation is canceled
          if (cancellationToken.IsCancellationRequested)
            allSyncResults.AllSyncResultCode = SyncResultCode.Cancelled;

          // Trigger events on model changed
          try
          {
            // Raises the range accumulated from the account results, or All when the expansion end
            // moved.
            OnModelUpdated(allSyncResults.UpdateRange);
          }
          catch (Exception ex)
          {
            GlobalExceptionHandler.HandleUnexpectedError(ex);
          }

          IsSyncing = false;
          return allSyncResults;
        }
        finally
        {
          // Logged on every exit path, including an exception escaping the block.
          Logger.LogInfo(Module.Synchronisation, "Model.ExecuteSync Finished");
        }
      }
    }

    /// <summary>
    /// Extends the expanded data forward only when the new end is later than the stored one. Each
    /// calendar account expands from the old end to the new end, and a failing account is reported
    /// without stopping the others. The stored end then moves even if an account failed. The lock
    /// on the manager keeps a sync and an edit from expanding the same interval twice. Returns true
    /// only when the end moved.
    /// </summary>
    private bool UpdateExpansionRange(UtcDateTime newEndDateTime)
    {
      lock (mExpandedDataManager)
      {
        IExpansionRange expansionRange = mExpandedDataManager.GetCurrentRange();
        if (newEndDateTime > expansionRange.UtcExpandedEndDateTime)
        {
          foreach (var account in CalendarAccounts.ToList())
          {
            try
            {
              account.UpdateExpandedData(expansionRange.UtcExpandedEndDateTime, newEndDateTime);
            }
            catch (Exception ex)
            {
              GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
          }

          mExpandedDataManager.UpdateEndDateTime(newEndDateTime);
          return true;
        }
        return false;
      }
    }


    #endregion

    #region Events

    /// <summary>
    /// Handlers run synchronously on the caller's thread, including the sync continuation.
    /// </summary>
    private void OnModelUpdated(UpdateRange updateRange)
    {
      if (ModelUpdated != null)
        ModelUpdated(this, new ModelUpdateEventArgs(updateRange));
    }

    private void OnCalendarColorChanged()
    {
      if (CalendarColorChanged != null)
        CalendarColorChanged(this, EventArgs.Empty);
    }

    #endregion

    #region GetAccount

    protected ICalendarAccount GetAccount(ICalendar calendar)
    {
      return GetAccount(calendar.CalendarID);
    }

    /// <summary>
    /// Linear scan over every calendar of every calendar account; the first owner wins, and null
    /// means no account holds the calendar.
    /// </summary>
    protected ICalendarAccount GetAccount(Guid calendarID)
    {
      foreach (ICalendarAccount account in CalendarAccounts)
      {
        if (account.GetCalendars().Any(c => calendarID == c.CalendarID))
          return account;
      }

      return null;
    }

    /// <summary>
    /// Matches on ProviderAccountID and returns the first hit or null.
    /// </summary>
    protected ICalendarAccount GetAccount(string accountProviderID)
    {
      return CalendarAccounts.FirstOrDefault(a => a.ProviderAccountID == accountProviderID);
    }

    /// <summary>
    /// Matches on AccountID, which the update, delete and status methods use to reach the owning
    /// account.
    /// </summary>
    private ICalendarAccount GetAccount(IAppointment appointment)
    {
      return CalendarAccounts.FirstOrDefault(a => a.AccountID == appointment.AccountID);
    }

    #endregion

    #region Appointment CRUD

    /// <summary>
    /// Throws ArgumentException when no account owns the calendar. The returned range is the
    /// account's own, even when the event was raised with All.
    /// </summary>
    public UpdateRange AddAppointment(ICalendar calendar, IAppointmentFields appointmentFields,
      out UniqueModelID newModelId)
    {
      ICalendarAccount account = GetAccount(calendar);
      if (account != null)
      {
        UpdateRange statusUpdateRange = account.AddAppointment(calendar, appointmentFields, out newModelId);

        // The end of the appointment's last day: an end at 14:30 becomes midnight of that day by
        // Date, then the following midnight by AddDays(1), then UTC. This ensures the whole last
        // day is expanded.
        UtcDateTime newEndDateTime = appointmentFields.AppEndDateTime.Date.AddDays(1).ToUtcDateTime();
        if (UpdateExpansionRange(newEndDateTime))
          OnModelUpdated(UpdateRange.All);
        else
          OnModelUpdated(statusUpdateRange);

        return statusUpdateRange;
      }

      throw new ArgumentException("Calendar unknown");
    }

    /// <summary>
    /// Returns None for an unknown id, after GetAppointmentByModelId has already reported it. A
    /// calendar move raises three ModelUpdated events: one from the add, one from the delete, and
    /// one from this method.
    /// </summary>
    public UpdateRange UpdateAppointment(UniqueModelID uniqueModelID, IAppointmentFields
      appointmentFields, ICalendar changeCalendar = null)
    {
      IAppointment appointment = GetAppointmentByModelId(uniqueModelID);
      if (appointment == null)
        return UpdateRange.None;

      UpdateRange statusUpdateRange = new UpdateRange();
      if ((changeCalendar != null) && (changeCalendar != appointment.Calendar))
      {
        // Verschobene Termine in anderen Kalender:
        // Delete + Add erfüllt die Anforderungen, da diese Operation nur für WebDAV zulässig ist.
        UniqueModelID newModelID;
        // Add runs before delete, so if the target calendar is unknown, AddAppointment throws and
        // the original appointment stays in place.
        UpdateRange addRange = AddAppointment(changeCalendar, appointmentFields, out newModelID);
        statusUpdateRange.Merge(addRange);

        UpdateRange deleteRange = DeleteAppointment(uniqueModelID);
        statusUpdateRange.Merge(deleteRange);
      }
      else
        statusUpdateRange = GetAccount(appointment).UpdateAppointment(uniqueModelID, appointmentFields);

      UtcDateTime newEndDateTime = appointmentFields.AppEndDateTime.Date.AddDays(1).ToUtcDateTime();
      if (UpdateExpansionRange(newEndDateTime))
        OnModelUpdated(UpdateRange.All);
      else
        OnModelUpdated(statusUpdateRange);

      return statusUpdateRange;
    }

    /// <summary>
    /// Unlike add and update, deleting never touches the expansion range.
    /// </summary>
    public UpdateRange DeleteAppointment(UniqueModelID uniqueModelID)
    {
      IAppointment appointment = GetAppointmentByModelId(uniqueModelID);
      if (appointment == null)
        return UpdateRange.None;

      UpdateRange statusUpdateRange = GetAccount(appointment).DeleteAppointment(uniqueModelID);

      OnModelUpdated(statusUpdateRange);

      return statusUpdateRange;
    }

    /// <summary>
    /// Returns the appointment object looked up before the call, which is the same instance handed
    /// to the account.
    /// </summary>
    public IAppointment SetAppointmentStatus(UniqueModelID uniqueModelID, RsvpType rsvpType)
    {
      IAppointment appointment = GetAppointmentByModelId(uniqueModelID);
      if (appointment == null)
        return null;

      UpdateRange statusUpdateRange = GetAccount(appointment).SetAppointmentStatus(uniqueModelID, appointment, rsvpType);

      OnModelUpdated(statusUpdateRange);
      return appointment;
    }

    #endregion

    #region CalendarItem Get

    /// <summary>
    /// Two steps: the expanded store maps the model id to an account id, then the calendar accounts
    /// are searched for that id.
    /// </summary>
    private ICalendarAccount GetAccountForModelId(UniqueModelID uniqueModelID)
    {
      var accountID = mExpandedDataManager.GetAccountIdForModelId(uniqueModelID);
      return CalendarAccounts.ToList().Where(a => a.AccountID == accountID).FirstOrDefault();
    }

    /// <summary>
    /// Returns null when either the account or the item is missing, without reporting an error.
    /// </summary>
    public ICalendarItem GetCalendarItem(UniqueModelID uniqueModelID)
    {
      ICalendarAccount account = GetAccountForModelId(uniqueModelID);
      if (account != null)
      {
        ICalendarItem item = account.GetCalendarItem(uniqueModelID);
        if (item != null)
          return item;
      }

      return null;
    }

    /// <summary>
    /// Reads straight from the expanded store and bypasses the accounts.
    /// </summary>
    public ICalendarItem GetCalendarItemFromExpanded(UniqueModelID uniqueModelID)
    {
      return mExpandedDataManager.GetCalendarItemFromExpanded(uniqueModelID);
    }

    /// <summary>
    /// Hands an ArgumentException to the global handler instead of throwing it, then returns null.
    /// </summary>
    private IAppointment GetAppointmentByModelId(UniqueModelID uniqueModelID)
    {
      ICalendarAccount account = GetAccountForModelId(uniqueModelID);
      if (account != null)
      {
        IAppointment appointment = account.GetAppointmentByModelId(uniqueModelID);
        if (appointment != null)
          return appointment;
      }

      GlobalExceptionHandler.HandleUnexpectedError(new ArgumentException("Appointment unknown by modelId"));
      return null;
    }


    // AppDate not inclusive [start, end)
    public List<ICalendarItem> GetCalendarItems(AppDate rangeDayStartDate, AppDate rangeDayEndDate)
    {
      // The query runs on UTC bounds, then items are kept only if they overlap the local range. An
      // item ending exactly at the start, or starting exactly at the end, is dropped.
      UtcDateTime dayStartDate = rangeDayStartDate.ToUtcDateTime();
      UtcDateTime dayEndDate = rangeDayEndDate.ToUtcDateTime();

      return GetCalendarItems(dayStartDate, dayEndDate).Where(ci => ci.AppStartDateTime < rangeDayEndDate && ci.AppEndDateTime > rangeDayStartDate).ToList();
    }


    public List<ICalendarItem> GetCalendarItems(UtcDateTime dayStartDate, UtcDateTime dayEndDate)
    {
      // Uses the model's own ViewSettings with the widget filter off, and applies no overlap
      // filter beyond what the store returns.
      return GetCalendarItems(dayStartDate, dayEndDate, ViewSettings, false);
    }

    public List<ICalendarItem> GetCalendarItems(AppDate rangeDayStartDate, AppDate rangeDayEndDate, ViewSettings viewSettings, bool widgetFilter)
    {
      UtcDateTime dayStartDate = rangeDayStartDate.ToUtcDateTime();
      UtcDateTime dayEndDate = rangeDayEndDate.ToUtcDateTime();
      // Same overlap filtering as the two-argument AppDate overload, but with the caller's view
      // settings and widget flag.
      return GetCalendarItems(dayStartDate, dayEndDate, viewSettings, widgetFilter).Where(ci => ci.AppStartDateTime < rangeDayEndDate && ci.AppEndDateTime > rangeDayStartDate).ToList();
    }


    public List<ICalendarItem> GetCalendarItems(UtcDateTime dayStartDate, UtcDateTime dayEndDate, ViewSettings viewSettings, bool widgetFilter)
    {
      return mExpandedDataManager.QueryCalendarItems(dayStartDate, dayEndDate, viewSettings, widgetFilter);
    }

    #endregion

    #region Invites

    public List<IInviteData> GetInvitesUnanswered()
    {
      // The list is filtered by ViewSettings, while the count call below receives no ViewSettings.
      return mInvitesDataManager.GetUnanswered(ViewSettings);
    }

    public int GetInvitesUnansweredCount()
    {
      return mInvitesDataManager.GetUnansweredCount();
    }

    public List<IInviteData> GetInvitesDeclined()
    {
      // Returns the invites manager's history list, filtered by ViewSettings.
      return mInvitesDataManager.GetHistory(ViewSettings);
    }

    #endregion

    #region Search

    public List<ICalendarItem> SearchCalendarItems(string searchText, bool future, int maxResults)
    {
      return mExpandedDataManager.SearchCalendarItems(searchText, ViewSettings, future, maxResults);
    }

    public async Task<List<MeetingPerson>> SearchMeetingContacts(Guid preferredCalendarID, string searchText, int maxResults)
    {
      // An unknown preferred calendar yields an empty list without searching any account.
      ICalendarAccount preferredAccount = GetAccount(preferredCalendarID);
      if (preferredAccount != null)
      {
        List<MeetingPerson> results = await preferredAccount.SearchMeetingContacts(searchText, maxResults);

        // Other accounts are searched one after another only when the preferred account came up
        // short, each asked for the full maximum. The loop stops once enough are gathered, then
        // the list is trimmed. With a maximum of 10, preferred 4, then an account returning 8, the
        // list holds 12 and is cut to 10.
        if (results.Count < maxResults)
        {
          // Only calendar accounts are searched here, so a non-calendar account in the list
          // is skipped.
          foreach (ICalendarAccount account in CalendarAccounts.ToList())
          {
            if (account.AccountID != preferredAccount.AccountID)
            {
              var accountResult = await account.SearchMeetingContacts(searchText, maxResults);
              results.AddRange(accountResult);

              if (results.Count >= maxResults)
                break;
            }
          }

          results = results.Take(maxResults).ToList();
        }
        return results;
      }

      return new List<MeetingPerson>();
    }

    #endregion

    #region Calendar/Account update methods

    public void SetCalendarDisplay(Guid calendarID, bool newDisplay)
    {
      // An unknown calendar does nothing and raises no event.
      ICalendarAccount account = GetAccount(calendarID);
      if (account != null)
      {
        account.SetCalendarDisplay(calendarID, newDisplay);
        OnModelUpdated(UpdateRange.All);
      }
    }

    public void SetCalendarCategoryID(Guid calendarID, int categoryID)
    {
      ICalendarAccount account = GetAccount(calendarID);
      if (account != null)
      {
        account.SetCalendarCategoryID(calendarID, categoryID);
        // The colour event fires before the full model update.
        OnCalendarColorChanged();
        OnModelUpdated(UpdateRange.All);
      }
    }

    /// <summary>
    /// Stores the birthday colour through Categories, which also writes it to the settings.
    /// </summary>
    public void SetBirthdayColorID(int colorID)
    {
      // Then raises the colour event and a full model update, in that order.
      XDependencyService.Get<Categories>().SetBirthdayColorID(colorID);
      OnCalendarColorChanged();
      OnModelUpdated(UpdateRange.All);
    }

    public void SetSyncBirthdays(Guid accountID, bool syncBirthdays)
    {
      // Only the first account with that id is changed; no event fires when none matches.
      foreach (var account in CalendarAccounts.ToList())
      {
        if (account.AccountID == accountID)
        {
          account.SetSyncBirthdays(syncBirthdays);
          OnModelUpdated(UpdateRange.All);
          break;
        }
      }
    }

    public void SetCalendarHideOnWidget(Guid calendarID, bool hideOnWidget)
    {
      ICalendarAccount account = GetAccount(calendarID);
      if (account != null)
      {
        // No model event is raised for this change.
        account.SetCalendarHideOnWidget(calendarID, hideOnWidget);
      }
    }

    public List<int> GetUsedCategories()
    {
      return mExpandedDataManager.GetUsedCategories();
    }

    #endregion

    #region ExpandedData

    public IExpansionRange GetExpandedRange()
    {
      return mExpandedDataManager.GetCurrentRange();
    }

    public void UpdateExpandedStartDateTime(UtcDateTime newStartDateTime)
    {
      IExpansionRange expandedRange = mExpandedDataManager.GetCurrentRange();
      // The start only moves earlier; a later value is ignored, and unlike the end, no account
      // expansion or event happens here.
      if (newStartDateTime < expandedRange.UtcExpandedStartDateTime)
      {
        mExpandedDataManager.UpdateStartDateTime(newStartDateTime);
      }
    }

    #endregion

    #region HistoryItems

    public void ResetHistory()
    {
      // Every calendar account is reset; no event is raised.
      foreach (ICalendarAccount account in CalendarAccounts.ToList())
      {
        account.ResetHistory();
      }
    }

    #endregion

    #region SubjectSuggestions

    public async Task<List<string>> GetSubjectSuggestions(string searchText, int maxRows)
    {
      var result = new List<string>();

      // The query runs off the caller's thread and writes into the captured variable, which stays
      // the empty list unless the delegate assigns it.
      await ApplicationResponsiveness.RunInBackground(delegate
      {
        result = mExpandedDataManager.GetSubjectSuggestions(searchText, maxRows);

      }, "GetSubjectSuggestions");

      return result;
    }

    #endregion

    #region LocationSuggestions

    public async Task<List<string>> GetLocationSuggestions(string searchText, int maxRows)
    {
      var result = new List<string>();

      await ApplicationResponsiveness.RunInBackground(delegate
      {
        // Same background pattern as subject suggestions.
        result = mExpandedDataManager.GetLocationSuggestions(searchText, maxRows);

      }, "GetLocationSuggestions");

      return result;
    }

    #endregion

    #region DebugInfo
    public string GetAppointmentDebugData(UniqueModelID uniqueModelId)
    {
      // Debug lookups are forwarded unchanged to the debug manager.
      return mDebugDataManager.GetAppointmentDebugData(uniqueModelId);
    }

    public string GetCalendarDebugData(Guid calendarID)
    {
      return mDebugDataManager.GetCalendarDebugData(calendarID);
    }

    public string GetAccountDebugData(Guid accountID)
    {
      return mDebugDataManager.GetAccountDebugData(accountID);
    }

    #endregion

  }
}
