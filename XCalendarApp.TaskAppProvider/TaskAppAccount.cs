/*
 * Synchronizes task accounts and task items one way, from the task app's local event store into
 * the calendar cache. GetProviderCalendarList replays every account event from the start and
 * builds one calendar per account that still exists. SyncReceiveCalendarFromProvider resumes from
 * the event Id stored in the calendar's SyncState and reads task item events in batches.
 * ProcessBatch applies each batch in its own transaction, and ProcessEvent handles the single
 * events. The last Id read is written back to SyncState after all batches.
 */
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Mediator;
using BraneLin.Apps.Common.Extensions;
using BraneLin.Apps.Common.OAuth;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using XCalendarApp.Common;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.Model.Settings;
using XCalendarApp.ProviderBase;
using XCalendarApp.TaskAppProvider.Dto;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;
using PrideTia.Apps.EventStore.Reader;
using BraneLin.Apps.Common.Localization;
using PrideTia.Apps.EventStore;
using XTaskApp.Events;
using PrideTia.Apps.Model.Domain.Sync;

namespace XCalendarApp.TaskAppProvider;

public class TaskAppAccount : AccountProviderBase<CachedTaskAppCalendar, CalendarDto, CachedTaskAppAppointment, EventDto, CachedTaskAppContacts, CachedTaskAppContact, string, TaskAppAppointmentDbData, AccountOptionsBase>
{
    public override AccountType AccountType => AccountType.TaskApp;

    /// <summary>
    /// Supplies the event batches for both the account stream and the task item stream.
    /// </summary>
    private readonly ITaskAppEventStoreReader _eventStoreReader;
    private readonly ILocalizer _localizer;
    public TaskAppAccount(IServiceProvider serviceProvider,
        IStorageManager<CachedTaskAppCalendar, CalendarDto, CachedTaskAppAppointment, EventDto, CachedTaskAppContact, string> storageManager,
        IExpandedDataManager expandedDataManager, IMediator mediator, IXTimeZoneHelper xTimeZoneHelper,
        XCalendarApp.Model.Settings.Categories categories, ApplicationSettings applicationSettings, ITaskAppEventStoreReader eventStoreReader, ILocalizer localizer)
        : base(serviceProvider, storageManager, expandedDataManager, mediator, xTimeZoneHelper, categories, applicationSettings)
    {
        // Birthday appointments derived from contacts are switched off for this account type.
        mSupportedFeatures.BirthdaysFromContacts = false;
        _eventStoreReader = eventStoreReader;
        _localizer = localizer;
    }

    /// <summary>
    /// The account details are fixed and ignore accountSecurityInfo. The localized on-device label
    /// is shown where an e-mail address would be.
    /// </summary>
    protected override Task<ProviderAccountInfo> CheckProviderAccountInfo(AccountSecurityInfo accountSecurityInfo)
    {
        return Task.FromResult(new ProviderAccountInfo { ProviderAccountEMail = _localizer.GetString("OnDevice"), ProviderAccountID = "OneTask", DefaultAccountDescription = "One Task" });
    }

    protected override async Task<ProviderCalendarList<CalendarDto>> GetProviderCalendarList()
    {
        // Check whether One Tasks app is installed
        if (!await PrideTia.Apps.Common.Installations.IsOneTaskInstalled())
        {
            // Don't display calendar
            return [];
        }

        // Get all events
        var events = new List<EventRecord>();
        // Starts at null on every call, so the whole account stream is read again each time.
        // Replaying the full history is how the method learns which accounts still exist.
        int? lastEventId = null;
        int batchSize;
        do
        {
            List<EventRecord> batch = await _eventStoreReader.GetEvents("TaskAccount", lastEventId);
            if(batch.Count > 0)
            {
                events.AddRange(batch);
                // The Id of the batch's last record is passed to the next call, and reading stops
                // at the first empty batch. For example, batches ending at Ids 3 and 5 followed by
                // an empty batch take three calls.
                lastEventId = batch.Select(e => e.Id).Last();
            }
            batchSize = batch.Count;
        } while (batchSize > 0);

        // Replay events
        var calendarItems = new Dictionary<string, CalendarDto>();
        // Events are applied in stream order, so the last event for an entity wins. An upsert
        // after a delete brings an account back, and a delete of an unknown Id changes nothing.
        foreach (var evt in events)
        {
            switch(evt.EventType)
            {
                case nameof(UpsertAccountV1):
                    var upsertAccountEvt = EventSerializer.Deserialize<UpsertAccountV1>(evt.EventData)!;
                    // An upsert both creates and renames: the entry for the entity Id is replaced
                    // with the new name.
                    calendarItems.AddOrUpdate(evt.EntityId, new CalendarDto { CalendarId = evt.EntityId, CalendarName = upsertAccountEvt.AccountName });
                    break;
                case nameof(DeleteAccountV1):
                    var deleteAccountEvt = EventSerializer.Deserialize<DeleteAccountV1>(evt.EventData)!;
                    calendarItems.TryRemove(evt.EntityId);
                    break;
            }
        }

        // Create result
        var result = new ProviderCalendarList<CalendarDto>();
        // Each remaining account becomes one calendar. Its ID is the account's entity Id, and its
        // name is the localized word for tasks followed by the account name.
        result.AddRange(calendarItems.Select(a => new ProviderCalendarInfo<CalendarDto>
        {
            CalendarID = a.Value.CalendarId.ToString(),
            Name = _localizer.GetString("Tasks") + " " + a.Value.CalendarName,
            DefaultCategoryID = 8,
            ProviderItem = a.Value
        }).ToList());

        return result;
    }

    /// <summary>
    /// Reads the last processed event Id from SyncState. Null or empty means nothing has been
    /// synced yet, so reading starts at the beginning of the stream.
    /// </summary>
    private int? GetSyncState(CachedTaskAppCalendar cachedTaskAppCalendar)
    {
        string? syncState = cachedTaskAppCalendar.SyncState;
        if (string.IsNullOrEmpty(syncState) == true)
        {
            return null;
        }
        else
        {
            // SyncState is written with the invariant culture and is parsed the same way.
            // Non-numeric text makes int.Parse throw.
            return int.Parse(syncState, CultureInfo.InvariantCulture);
        }
    }

    protected override async Task SyncReceiveCalendarFromProvider
        (CachedTaskAppCalendar cachedTaskAppCalendar, SyncResult syncResult)
    {
        int? lastEventId = GetSyncState(cachedTaskAppCalendar);

        // Get all events and process them in batches
        int batchSize;
        do
        {
            // The task item stream holds items from every account. ProcessEvent skips items that
            // belong to other calendars, but their Ids still advance lastEventId, so they are not
            // read again.
            List<EventRecord> batch = await _eventStoreReader.GetEvents("TaskItem", lastEventId);
            if (batch.Count > 0)
            {
                lastEventId = batch.Select(e => e.Id).Last();
                // Each batch commits on its own, while SyncState is saved only after the loop. If
                // a later batch fails, the earlier batches are already stored but SyncState still
                // holds the old Id, so the next sync reads those events again.
                ProcessBatch(cachedTaskAppCalendar, syncResult, batch);
            }
            batchSize = batch.Count;
        } while (batchSize > 0);

        // Update sync state
        cachedTaskAppCalendar.SyncState = lastEventId?.ToString(CultureInfo.InvariantCulture);
        using (IUnitOfWork unitOfWork = GetUnitOfWork())
        {
            using (ITransaction trans = unitOfWork.StartTransaction())
            {
                mStorageManager.UpdateCalendar(trans, cachedTaskAppCalendar);
                trans.Commit();
            }
        }
    }

    /// <summary>
    /// Applies every event of one batch inside a single transaction and commits once at the end.
    /// </summary>
    private void ProcessBatch(CachedTaskAppCalendar cachedTaskAppCalendar, SyncResult syncResult, List<EventRecord> eventsBatch)
    {
        using (IUnitOfWork unitOfWork = GetUnitOfWork())
        {
            using (ITransaction trans = unitOfWork.StartTransaction())
            {
                // Replay events
                foreach(var evt in eventsBatch)
                {
                    ProcessEvent(cachedTaskAppCalendar, syncResult, trans, evt);
                }

                trans.Commit();
            }
        }
    }

    /// <summary>
    /// Applies one task item event to this calendar. Event types other than the two handled here
    /// are ignored.
    /// </summary>
    private void ProcessEvent(CachedTaskAppCalendar cachedTaskAppCalendar, SyncResult syncResult, ITransaction trans, EventRecord evt)
    {
        switch(evt.EventType)
        {
            case nameof(UpsertTaskItemV1):
                var upsertEvt = EventSerializer.Deserialize<UpsertTaskItemV1>(evt.EventData)!;
                if (upsertEvt.AccountId == cachedTaskAppCalendar.ProviderCalendarItem.CalendarId)
                {
                    // Completed tasks, tasks without an end date and items marked for deletion are
                    // removed from the calendar. Only open tasks with a due date are kept.
                    if (upsertEvt.IsCompleted || upsertEvt.EndDate == null || upsertEvt.SyncOperation == SyncOperation.ToBeDeleted)
                    {
                        SyncReceiveAppointmentDelete(trans, cachedTaskAppCalendar, evt.EntityId, syncResult);
                    }
                    else
                    {
                        // The event's date and time are turned back into strings here.
                        // CachedTaskAppAppointment parses them again and treats a missing time as
                        // an all-day task.
                        var eventDto = new EventDto
                        {
                            Id = evt.EntityId,
                            Title = upsertEvt.Title,
                            CalendarId = upsertEvt.AccountId,
                            EndDate = upsertEvt.EndDate.ToDateString(),
                            EndTime = upsertEvt.EndTime.ToTimeString(),
                            IsCompleted = upsertEvt.IsCompleted
                        };
                        SyncReceiveAppointmentCreateOrUpdate(trans, cachedTaskAppCalendar, eventDto, syncResult);
                    }
                }
                break;
            case nameof(DeleteTaskItemV1):
                var deleteEvt = EventSerializer.Deserialize<DeleteTaskItemV1>(evt.EventData)!;
                if (deleteEvt.AccountId == cachedTaskAppCalendar.ProviderCalendarItem.CalendarId)
                {
                    SyncReceiveAppointmentDelete(trans, cachedTaskAppCalendar, evt.EntityId, syncResult);
                }
                break;
        }
    }

    /// <summary>
    /// Nothing is received here, so this account brings in no contacts.
    /// </summary>
    protected override Task SyncReceiveContactsFromProvider(SyncResult syncResult)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// The calendar refuses adds and its appointments report no editable parts. These sending
    /// overrides throw if they are ever called.
    /// </summary>
    protected override Task<EventDto> SyncSendAppointmentAddToProvider(CachedTaskAppAppointment appointment)
    {
        throw ExceptionCreator.CreateNotImplementedException();
    }

    protected override Task<EventDto> SyncSendAppointmentUpdateToProvider(CachedTaskAppAppointment appointment)
    {
        throw ExceptionCreator.CreateNotImplementedException();
    }

    protected override Task SyncSendAppointmentDeleteFromProvider(CachedTaskAppAppointment appointment)
    {
        throw ExceptionCreator.CreateNotImplementedException();
    }

    protected override Task SyncSendAppointmentOccurrenceUpdateToProvider(
        CachedTaskAppAppointment appointment,
        CachedAppointmentOccurrenceFields appointmentOccurrenceFields)
    {
        throw ExceptionCreator.CreateNotImplementedException();
    }

    protected override Task SyncSendAppointmentOccurrenceDeleteFromProvider(
        CachedTaskAppAppointment appointment,
        CachedAppointmentOccurrenceFields appointmentOccurrenceFields)
    {
        throw ExceptionCreator.CreateNotImplementedException();
    }

    /// <summary>
    /// The item ID is the task's entity Id from the event store, the same key that deletes use.
    /// </summary>
    public override string GetProviderItemID(EventDto evt)
    {
        return evt.Id.ToString();
    }

    /// <summary>
    /// No last-updated stamp is kept, so this returns null.
    /// </summary>
    public override string? GetProviderItemLastUpdated(EventDto evt)
    {
        return null;
    }

    public override string GetProviderItemID(string item)
    {
        throw ExceptionCreator.CreateNotImplementedException();
    }

    public override string? GetProviderItemLastUpdated(string item)
    {
        throw ExceptionCreator.CreateNotImplementedException();
    }
}
