/*
 * Keeps a local calendar cache in step with an Exchange mailbox over EWS SOAP calls. It lists the
 * calendar folders, pulls server changes page by page into storage, pushes local creates, updates,
 * deletes and meeting responses back, registers push notifications for a folder, and resolves
 * names for meeting invitations. Before any server call, CreateSyncScope or CreateSecurityScope
 * must run: they place the EWS security context in a DI scope and keep the ExchangeClient resolved
 * there in _exchangeClient, which the server calls use. Received items go from SyncFolderItems,
 * which returns ids and few fields, through GetCompleteCalendarItemContent, which returns full
 * content with modified occurrences attached, into the storage manager.
 */
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Mediator;
using BraneLin.Apps.Common.Scopes;
using BraneLin.Apps.Common.Scopes.ContextAccessor;
using Microsoft.Extensions.DependencyInjection;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using XCalendarApp.Common.CalendarPushNotifications;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.TimeZones;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ExchangeProvider.EWS;
using XCalendarApp.ExchangeProvider.Exceptions;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.Model.Recurrences;
using XCalendarApp.Model.Settings;
using XCalendarApp.ProviderBase;
using XCalendarApp.ProviderBase.Exceptions;
using CalendarItemType = XCalendarApp.ExchangeProvider.EWS.CalendarItemType;

namespace XCalendarApp.ExchangeProvider;
/// <summary>
/// Binds the generic provider base to EWS types: calendars keyed by string ids, CalendarItemType as
/// the server-side appointment, and contact types that this class never fills, since contact sync
/// is empty and the contact id methods throw.
/// </summary>
public class ExchangeAccount : AccountProviderBase<
    CachedExchangeCalendar,
    string,
    CachedExchangeAppointment,
    CalendarItemType,
    CachedExchangeContacts,
    CachedExchangeContact,
    ContactItemType,
    ExchangeAppointmentDbData,
    AccountOptionsBase
>, ICalendarAccount
{
    // User data for this user/account
    private ExchangeClient _exchangeClient = null!;
    /// <summary>
    /// The mailbox's own calendar has no folder id in this class. It is listed under this fixed
    /// string, and GetCalendarExchangeID turns the string back into the distinguished calendar
    /// folder whenever a request needs a folder.
    /// </summary>
    private const string DefaultCalendarID = "DefaultCalendarID";

    /// <summary>
    /// These fields come back on every full GetItem, for series masters and for modified
    /// occurrences alike, because the base shape used with them is IdOnly. Adding or removing an
    /// entry changes what every stored appointment holds. GetCompleteCalendarItemContent appends
    /// four recurrence fields to this list for masters.
    /// </summary>
    private readonly List<BasePathToElementType> DefaultRequestedProperties = new()
        {
            new PathToUnindexedFieldType
            {
                FieldURI = UnindexedFieldURIType.itemSubject
            },
            new PathToUnindexedFieldType
            {
                FieldURI = UnindexedFieldURIType.calendarLocation
            },
            new PathToUnindexedFieldType
            {
                FieldURI = UnindexedFieldURIType.calendarLocation
            },
            new PathToUnindexedFieldType
            {
                FieldURI = UnindexedFieldURIType.calendarStart
            },
            new PathToUnindexedFieldType
            {
                FieldURI = UnindexedFieldURIType.calendarEnd
            },
            new PathToUnindexedFieldType
            {
                FieldURI = UnindexedFieldURIType.calendarIsAllDayEvent
            },
            new PathToUnindexedFieldType
            {
                FieldURI = UnindexedFieldURIType.itemBody
            },
            new PathToUnindexedFieldType
            {
                FieldURI = UnindexedFieldURIType.calendarCalendarItemType
            },
            new PathToUnindexedFieldType
            {
                FieldURI = UnindexedFieldURIType.itemReminderIsSet
            },
            new PathToUnindexedFieldType
            {
                FieldURI = UnindexedFieldURIType.itemReminderMinutesBeforeStart
            },
            new PathToUnindexedFieldType
            {
                FieldURI = UnindexedFieldURIType.calendarLegacyFreeBusyStatus
            },
            new PathToUnindexedFieldType
            {
                FieldURI = UnindexedFieldURIType.calendarMyResponseType
            },
            new PathToUnindexedFieldType
            {
                FieldURI = UnindexedFieldURIType.calendarIsResponseRequested
            },
            new PathToUnindexedFieldType
            {
                FieldURI = UnindexedFieldURIType.itemSensitivity
            },
            new PathToUnindexedFieldType
            {
                FieldURI = UnindexedFieldURIType.itemImportance
            },
            new PathToUnindexedFieldType
            {
                FieldURI = UnindexedFieldURIType.calendarTimeZone
            },
            new PathToUnindexedFieldType
            {
                FieldURI = UnindexedFieldURIType.calendarMeetingTimeZone
            },
            new PathToUnindexedFieldType
            {
                FieldURI = UnindexedFieldURIType.calendarIsMeeting
            },
            new PathToUnindexedFieldType
            {
                FieldURI = UnindexedFieldURIType.calendarIsCancelled
            },
            new PathToUnindexedFieldType
            {
                FieldURI = UnindexedFieldURIType.calendarOrganizer
            },
            new PathToUnindexedFieldType
            {
                FieldURI = UnindexedFieldURIType.calendarRequiredAttendees
            },
            new PathToUnindexedFieldType
            {
                FieldURI = UnindexedFieldURIType.calendarOptionalAttendees
            },
            new PathToUnindexedFieldType
            {
                FieldURI = UnindexedFieldURIType.calendarMeetingWorkspaceUrl
            },
            new PathToUnindexedFieldType
            {
                FieldURI = UnindexedFieldURIType.calendarNetShowUrl
            }
        };

    /// <summary>
    /// All dependencies go unchanged to the base class; the only work of its own is the feature
    /// switch below.
    /// </summary>
    public ExchangeAccount(
        IServiceProvider serviceProvider,
        IStorageManager<CachedExchangeCalendar, string, CachedExchangeAppointment, CalendarItemType, CachedExchangeContact, ContactItemType> storageManager,
        IExpandedDataManager expandedDataManager,
        IMediator mediator,
        IXTimeZoneHelper xTimeZoneHelper,
        Categories categories,
        ApplicationSettings applicationSettings)
        : base(serviceProvider, storageManager, expandedDataManager, mediator, xTimeZoneHelper, categories, applicationSettings)
    {
        // Contact sync for this account type does nothing, so no contacts exist from which
        // birthdays could be derived.
        mSupportedFeatures.BirthdaysFromContacts = false;
    }

    /// <summary>
    /// This value is also cast to a byte and sent when a push subscription is registered.
    /// </summary>
    public override AccountType AccountType => AccountType.Exchange;

    /// <summary>
    /// Prepares the scope for a sync run with the stored account credentials
    /// (mAccountSecurityInfo). The base setup runs first, then the EWS context is put into the
    /// scope, and only then is the client resolved, so the client comes from a scope that already
    /// holds that context.
    /// </summary>
    protected override async Task CreateSyncScope(IServiceProvider scope)
    {
        await base.CreateSyncScope(scope);

        // Builds the EWS credential context from the account's stored security info; this step is
        // asynchronous.
        var ewsClientSecurityInfoContext = await ExchangeClient.GetEwsClientSecurityInfo(mAccountSecurityInfo);
        scope.SetContext(ewsClientSecurityInfoContext);
        // Overwrites the shared client field, so later calls in this class use the client of the
        // scope created most recently.
        _exchangeClient = scope.GetRequiredService<ExchangeClient>();
    }

    /// <summary>
    /// Same steps as CreateSyncScope, but with credentials passed in by the caller instead of the
    /// stored ones. This lets CheckProviderAccountInfo test credentials that may not yet be stored.
    /// </summary>
    protected override async Task CreateSecurityScope(IServiceProvider scope, AccountSecurityInfo accountSecurityInfo)
    {
        await base.CreateSecurityScope(scope, accountSecurityInfo);

        // Uses the credentials given as the argument, not mAccountSecurityInfo.
        var ewsClientSecurityInfoContext = await ExchangeClient.GetEwsClientSecurityInfo(accountSecurityInfo);
        scope.SetContext(ewsClientSecurityInfoContext);
        _exchangeClient = scope.GetRequiredService<ExchangeClient>();
    }

    /// <summary>
    /// Checks credentials by making one real server call on the user's own mailbox. If the call
    /// succeeds, it returns the mail address as both the account's email and its id, so two logons
    /// with the same address resolve to the same account.
    /// </summary>
    protected override async Task<ProviderAccountInfo> CheckProviderAccountInfo(AccountSecurityInfo accountSecurityInfo)
    {
        // For EWS the mailaddress and logon name are the same
        var email = accountSecurityInfo.EMailAdress;

        // Reading out-of-office settings is a light call that needs only the mailbox address.
        var request = new GetUserOofSettingsRequest()
        {
            Mailbox = new EmailAddress()
            {
                Address = email
            }
        };

        // The result is not used; the call only proves the credentials are accepted, and throws if
        // they are not.
        var result = await _exchangeClient.GetUserOofSettingsAsync(request); // Do any code, just to check if the logon credentials are valid

        // Reached only when the settings call did not throw, so a returned value means the server
        // accepted the logon.
        return new ProviderAccountInfo()
        {
            ProviderAccountEMail = email,
            ProviderAccountID = email, // For Exchange the account id is the emailaddress
            DefaultAccountDescription = "Exchange"
        };
    }

    /// <summary>
    /// Returns the main calendar first, under DefaultCalendarID, followed by the calendar
    /// subfolders that FindFolder returns under it. When the server reports no subfolders, the list
    /// holds the main calendar alone.
    /// </summary>
    protected override async Task<ProviderCalendarList<string>> GetProviderCalendarList()
    {
        // The main calendar is always added without a server lookup, so it is present even when
        // the FindFolder response has no folders.
        var lst = new ProviderCalendarList<string>
        {
            {new ProviderCalendarInfo<string>()
                {
                    CalendarID = DefaultCalendarID,
                    Name = "Calendar",
                    DefaultCategoryID = 4
                }
            }
        };

        // The search starts at the distinguished calendar folder, which is the same folder the
        // DefaultCalendarID entry stands for.
        var result = await _exchangeClient.FindFolderAsync(new FindFolderType
        {
            FolderShape = new FolderResponseShapeType
            {
                BaseShape = DefaultShapeNamesType.Default
            },
            ParentFolderIds = new BaseFolderIdType[]
            {
                new DistinguishedFolderIdType
                {
                    Id = DistinguishedFolderIdNameType.calendar
                }
            }
        });

        // RootFolder or its Folders array may be null when nothing is found; both are checked
        // before the loop.
        if ((result.RootFolder != null) && (result.RootFolder.Folders != null))
        {
            foreach (var folder in result.RootFolder.Folders)
            {
                // Only calendar folders are added; any other folder type found under the calendar
                // folder is skipped.
                if (folder is CalendarFolderType calendarFolder)
                {
                    // Subfolders keep their real EWS folder id, which GetCalendarExchangeID later
                    // wraps in a FolderIdType.
                    lst.Add(new ProviderCalendarInfo<string>()
                    {
                        CalendarID = folder.FolderId.Id,
                        Name = folder.DisplayName,
                        DefaultCategoryID = 4
                    });
                }
            }
        }

        // The list is in insertion order: the main calendar, then the subfolders in the order the
        // server sent them.
        return lst;
    }

    /// <summary>
    /// Every request that targets a calendar folder uses this method: sync, create, update and
    /// subscribe. Changing the id mapping here changes which folder all of them reach.
    /// </summary>
    private BaseFolderIdType GetCalendarExchangeID(CachedExchangeCalendar calendar)
    {
        // The default calendar is addressed by its well-known folder name, not by a folder id.
        if (calendar.ProviderCalendarID == DefaultCalendarID)
        {
            return new DistinguishedFolderIdType
            {
                Id = DistinguishedFolderIdNameType.calendar
            };
        }

        return new FolderIdType
        {
            Id = calendar.ProviderCalendarID
        };
    }

    /// <summary>
    /// Pulls one calendar's server changes into local storage. SyncFolderItems gives creates,
    /// updates and deletes since the stored SyncState; each page is applied in its own
    /// transactions, and the new SyncState is saved with the items of that page.
    /// </summary>
    protected override async Task SyncReceiveCalendarFromProvider(CachedExchangeCalendar cachedExchangeCalendar, SyncResult syncResult)
    {
        // This value sets both the page size sent to the server and the loop exit test at the end:
        // a page with exactly this many changes triggers another request.
        var maxChangesReturned = 50;

        var syncItemsRequest = new SyncFolderItemsType()
        {
            ItemShape = new ItemResponseShapeType()
            {
                BaseShape = DefaultShapeNamesType.Default,
                AdditionalProperties =
                [
                    new PathToUnindexedFieldType
                    {
                        FieldURI = UnindexedFieldURIType.calendarIsCancelled
                    }
                ]
            },
            SyncFolderId = new TargetFolderIdType(),
            MaxChangesReturned = maxChangesReturned // MaxChangesReturned works only for versions > 2010 Sp1 onlys
        };
        // The folder id is set after construction because GetCalendarExchangeID chooses between
        // the distinguished folder and a real folder id.
        syncItemsRequest.SyncFolderId.Item = GetCalendarExchangeID(cachedExchangeCalendar);

        int responseChangeCount;
        // Pages through the folder's changes: a full page of maxChangesReturned (50) items means
        // more may be waiting, so the loop runs again with the new SyncState; a short page ends
        // it. Example: 120 pending changes arrive as 50, 50, 20 and stop after the third call.
        do
        {
            // Reset for each page, so a response whose Items array is null counts as zero changes
            // and ends the loop.
            responseChangeCount = 0;

            // On the very first sync there is no state, so the request is sent without one and the
            // server returns everything from the start.
            if (!string.IsNullOrEmpty(cachedExchangeCalendar.SyncState))
            {
                // The same request object is reused for every page. The state saved on the
                // calendar at the end of one page is what the next page sends.
                syncItemsRequest.SyncState = cachedExchangeCalendar.SyncState;
            }
            try
            {
                SyncFolderItemsResponseMessageType responseMessage;
                try
                {
                    // If ExchangeInvalidProperty is thrown, the inner catch below handles it. Any
                    // other exception from this call leaves the loop without writing anything for
                    // the current page.
                    responseMessage = await _exchangeClient.SyncFolderItemsAsync(syncItemsRequest);
                }
                catch (ExchangeInvalidProperty)
                {
                    // Some servers reject the extra calendarIsCancelled property; the request is
                    // retried with the default shape only, and that choice stays for the remaining
                    // pages of this sync.
                    syncItemsRequest.ItemShape.AdditionalProperties = null;
                    responseMessage = await _exchangeClient.SyncFolderItemsAsync(syncItemsRequest);
                }
                // Cancellation is checked right after the server call and before any write, so a
                // cancelled run stores nothing from this page.
                CheckCancelled();

                if (responseMessage.Changes.Items != null)
                {
                    // ItemsElementName and Items are parallel arrays of this length; index i in
                    // one describes entry i in the other.
                    responseChangeCount = responseMessage.Changes.Items.Length;
                }
                LogSync("Receive calendar response count: " + responseChangeCount, cachedExchangeCalendar, null);
                var syncFolderItemsChanges = responseMessage.Changes;

                var toSyncAppointmentItemTypes = new List<CalendarItemType>();

                // Two transactions are used: deletes are stored first, then the slower GetItem
                // calls run outside any transaction, and creates/updates plus the new SyncState
                // are stored together afterwards.
                using (var unitOfWork = GetUnitOfWork())
                {
                    using (var transaction = unitOfWork.StartTransaction())
                    {
                        for (var i = 0; i < responseChangeCount; i++)
                        {
                            // The element name gives the kind of change at position i and decides
                            // how Items[i] is cast below.
                            var itemsChoiceType2 = syncFolderItemsChanges.ItemsElementName[i];
                            switch (itemsChoiceType2)
                            {
                                case ItemsChoiceType2.Create:
                                case ItemsChoiceType2.Update:
                                    // A create or update wraps the changed item; an entry that is
                                    // not a calendar item gives null here and goes to the error
                                    // log instead of storage.
                                    var appointment = ((syncFolderItemsChanges.Items[i] as SyncFolderItemsCreateOrUpdateType).Item as CalendarItemType);
                                    if (appointment != null)
                                    {
                                        // IsCancelled only counts when the server marked it as
                                        // specified; an unspecified false must not delete the
                                        // appointment.
                                        if (appointment.IsCancelled && appointment.IsCancelledSpecified)
                                        {
                                            // For recurring meetings, an update is received indicating that it is cancelled
                                            // In this case we remove the Appointment
                                            SyncReceiveAppointmentDelete(transaction, cachedExchangeCalendar, appointment.GetID(), syncResult);
                                        }
                                        else
                                        {
                                            toSyncAppointmentItemTypes.Add(appointment);
                                        }
                                    }
                                    else
                                    {
                                        // Such entries are logged and skipped; the page continues
                                        // and its SyncState is still saved.
                                        Logger.LogError("NON CalendarItemType TYPE RECEIVED");
                                    }
                                    break;

                                case ItemsChoiceType2.Delete:
                                    // A delete carries only the item id, so the local appointment
                                    // is found and removed by that id alone.
                                    var itemId = (syncFolderItemsChanges.Items[i] as SyncFolderItemsDeleteType).ItemId;
                                    SyncReceiveAppointmentDelete(transaction, cachedExchangeCalendar, itemId.GetID(), syncResult);
                                    break;

                                case ItemsChoiceType2.ReadFlagChange:
                                    // Read-flag changes do not alter calendar content and are only
                                    // logged.
                                    Logger.LogWarning("Unknown ItemsChoiceType2.ReadFlagChange");
                                    break;
                            }
                        }
                        // Deletes and cancellations of this page are committed here, before the
                        // full content of the other items is fetched. They stay committed even if
                        // the later steps fail.
                        transaction.Commit();
                    }

                    // The extra round trip is skipped when the page held only deletes or nothing.
                    if ((responseChangeCount > 0) && (toSyncAppointmentItemTypes.Count > 0))
                    {
                        // The returned list replaces the collected one and can be shorter, because
                        // finished single appointments are filtered out inside that method and
                        // never stored.
                        toSyncAppointmentItemTypes = await GetCompleteCalendarItemContent(_exchangeClient, toSyncAppointmentItemTypes);
                        CheckCancelled();
                    }

                    // The second transaction stores creates and updates together with the new
                    // SyncState, so the two are saved or lost together.
                    using (var transaction = unitOfWork.StartTransaction())
                    {
                        foreach (var calendarItem in toSyncAppointmentItemTypes)
                        {
                            SyncReceiveAppointmentCreateOrUpdate(transaction, cachedExchangeCalendar, calendarItem, syncResult);
                        }

                        // SyncState is advanced only in the same transaction that stores the
                        // received items, so if fetching the full content or saving fails, the
                        // next sync asks again from the previous state and no changes are skipped.
                        cachedExchangeCalendar.SyncState = responseMessage.SyncState;
                        // Writes the calendar row, including the SyncState just set, inside the
                        // same transaction as the items.
                        mStorageManager.UpdateCalendar(transaction, cachedExchangeCalendar);

                        transaction.Commit();
                    }
                }
                responseMessage = null;
            }
            catch (ExchangeInvalidSyncStateException eisse)
            {
                // Clearing the SyncState makes the next sync start over from an empty state, which
                // reloads the whole folder; the exception is still rethrown so the caller sees the
                // failure.
                cachedExchangeCalendar.SyncState = null;
                Logger.LogError("ExchangeInvalidSyncStateException, resetting syncstate", eisse);
                throw;
            }
        }
        while (responseChangeCount == maxChangesReturned);
    }

    /// <summary>
    /// Turns an item's End string into a UtcDateTime. The result is used only by the history filter
    /// in GetCompleteCalendarItemContent.
    /// </summary>
    private UtcDateTime EndToUtcDateTime(string dtEnd)
    {
        // Parses only the exact UTC form like "2024-03-05T14:30:00Z"; any other format throws
        // FormatException.
        return new UtcDateTime(DateTime.ParseExact(dtEnd, "yyyy-MM-ddTHH':'mm':'ssZ", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal));
    }

    /// <summary>
    /// Takes the skeleton items from a sync or a create/update response. It drops single
    /// appointments that have already ended and are historic, and fetches the rest in full in
    /// batches. Modified occurrences are then attached to their series masters. The result follows
    /// the input order, minus the dropped items.
    /// </summary>
    private async Task<List<CalendarItemType>> GetCompleteCalendarItemContent(
        ExchangeClient esb,
        List<CalendarItemType> calendarItemList)
    {
        // Full item content is requested in batches of at most 10 ids per GetItem call; 25 items
        // become calls of 10, 10 and 5.
        var maxItems = 10; // The max number of CalendarItemTypes per request

        // Filter above feature completes sync period
        var filteredCalendarItemList = calendarItemList
            .Where(c => (c.End is null) ||
                        (!CachedAppointment<object>.IsHistoric(_applicationSettings, EndToUtcDateTime(c.End)) ||
                        c.CalendarItemType1 != CalendarItemTypeType.Single))
            .ToList();

        // Gathers the full items across all batches in request order.
        var totalResult = new List<CalendarItemType>();

        while (filteredCalendarItemList.Count > 0)
        {
            // Take and Skip split the remaining list. With 25 items, the three passes leave 15, 5
            // and then 0 items, which ends the loop.
            var part = filteredCalendarItemList.Take(maxItems).ToList();
            filteredCalendarItemList = filteredCalendarItemList.Skip(maxItems).ToList();

            // The request uses an IdOnly base shape plus the default fields, four recurrence
            // fields and a plain-text body. The recurrence fields give masters the data needed to
            // expand the series locally.
            var getItemRequest = new GetItemType()
            {
                ItemShape = new ItemResponseShapeType
                {
                    BaseShape = DefaultShapeNamesType.IdOnly,
                    BodyType = BodyTypeResponseType.Text,
                    AdditionalProperties = [.. DefaultRequestedProperties, new PathToUnindexedFieldType
                    {
                        FieldURI = UnindexedFieldURIType.calendarIsRecurring
                    },
                    new PathToUnindexedFieldType
                    {
                        FieldURI = UnindexedFieldURIType.calendarRecurrence
                    },
                    new PathToUnindexedFieldType
                    {
                        FieldURI = UnindexedFieldURIType.calendarModifiedOccurrences
                    },
                    new PathToUnindexedFieldType
                    {
                        FieldURI = UnindexedFieldURIType.calendarDeletedOccurrences
                    }
                    ]
                },
                ItemIds = part.Select(c => c.ItemId).ToArray()
            };

            // One response message comes back per requested id.
            var getItemResponses = await esb.GetItemAsync(getItemRequest);
            // Takes the first item of each response message, in the order of the requested ids.
            var partResult = getItemResponses.Select(rm => rm.Items.Items[0] as CalendarItemType).ToList();

            // Get event detail when a recurring event has modifications
            var masterEvents = partResult
                .Where(r => r.CalendarItemType1 == CalendarItemTypeType.RecurringMaster && r.ModifiedOccurrences != null && r.ModifiedOccurrences.Length > 0)
                .ToList();

            // Modified occurrences are fetched separately and attached to their master by ItemId,
            // so the stored master carries the changed content of each exception. First throws if
            // a returned id does not match any listed occurrence.
            foreach (var recurringMaster in masterEvents)
            {
                // Each master with modifications costs one more GetItem call covering all of its
                // modified occurrences.
                var modifiedOccurences = await GetModifiedOccurences(esb, recurringMaster.ModifiedOccurrences);
                foreach (var modifiedOccurenceItem in modifiedOccurences)
                {
                    recurringMaster.ModifiedOccurrences.Where(m => m.ItemId.Id == modifiedOccurenceItem.ItemId.Id).First().CalendarItem = modifiedOccurenceItem;
                }
            }
            // Masters are added after their occurrences are attached, so stored masters already
            // include the exception content.
            totalResult.AddRange(partResult);
        }

        return totalResult;
    }

    /// <summary>
    /// Fetches full content for a set of occurrences in one GetItem call. It uses only
    /// DefaultRequestedProperties, without the recurrence fields, since an occurrence is not a
    /// series.
    /// </summary>
    private async Task<List<CalendarItemType>> GetModifiedOccurences(ExchangeClient esb, OccurrenceInfoType[] modifiedOccurences)
    {
        var getItemRequest = new GetItemType()
        {
            ItemShape = new ItemResponseShapeType
            {
                BaseShape = DefaultShapeNamesType.IdOnly,
                BodyType = BodyTypeResponseType.Text,
                AdditionalProperties = DefaultRequestedProperties.ToArray()
            },
            ItemIds = modifiedOccurences.Select(c => c.ItemId).ToArray()
        };
        var getItemResponses = await esb.GetItemAsync(getItemRequest);
        // The first item of each response message is taken, so the result follows the order of the
        // ids sent.
        return getItemResponses.Select(rm => rm.Items.Items[0] as CalendarItemType).ToList();
    }

    /// <summary>
    /// Contacts are not synced for this account; awaiting a completed task only satisfies the async
    /// signature.
    /// </summary>
    protected override async Task SyncReceiveContactsFromProvider(SyncResult syncResult)
    {
        await Task.CompletedTask;
    }

    /// <summary>
    /// Creates a local appointment on the server and returns the full server item, re-read so that
    /// it holds every requested field.
    /// </summary>
    protected override async Task<CalendarItemType> SyncSendAppointmentAddToProvider(
        CachedExchangeAppointment appointment)
    {
        // Invitations are sent to everyone by default, but switched to SendToNone when the item
        // has no required and no optional attendees.
        var appointmentType = appointment.CreateNewProviderItem();
        // The provider item was already built above; the calendar is needed only to choose the
        // folder the item is saved in.
        var calendar = appointment.Calendar as CachedExchangeCalendar;

        var createItemRequest = new CreateItemType()
        {
            Items = new NonEmptyArrayOfAllItemsType()
            {
                Items = [appointmentType]
            },
            SavedItemFolderId = new TargetFolderIdType
            {
                Item = GetCalendarExchangeID(calendar)
            },
            SendMeetingInvitations = CalendarItemCreateOrDeleteOperationType.SendToAllAndSaveCopy,
            SendMeetingInvitationsSpecified = true
        };

        // Attendees are taken from the built provider item, so this test follows whatever
        // CreateNewProviderItem put on it.
        if ((appointmentType.RequiredAttendees == null) && (appointmentType.OptionalAttendees == null))
        {
            createItemRequest.SendMeetingInvitations = CalendarItemCreateOrDeleteOperationType.SendToNone;
        }

        // All-day appointments use the app's default time zone; timed ones use the zone of their
        // own start.
        var tzName = AppTimeZone.Instance.DefaultTimeZone.WindowsTimeZoneId;
        if (!appointment.IsAllDay)
        {
            // The start's zone id is looked up and its Windows id is sent, because EWS names time
            // zones by their Windows ids.
            tzName = TimeZoneHelper.Instance.GetTimeZone(appointment.StartDateTime.TimeZoneId).WindowsTimeZoneId;
        }
        appointmentType.MeetingTimeZone = new TimeZoneType
        {
            TimeZoneName = tzName
        };

        // CreateItem returns items carrying little more than their ids, which is why the full
        // content is fetched next.
        var result = (await _exchangeClient.CreateItemAsync(createItemRequest)).Items.Items.Cast<CalendarItemType>().ToList();

        // Re-reads the created item so the returned value holds the full set of properties, not
        // just the id returned by CreateItem.
        return (await GetCompleteCalendarItemContent(_exchangeClient, result))[0];
    }

    /// <summary>
    /// Builds the UpdateItem request for a master or for a single occurrence. A non-organizer may
    /// only change their response; the organizer sends the full field set. The same routine serves
    /// SyncSendAppointmentUpdateToProvider and SyncSendAppointmentOccurrenceUpdateToProvider.
    /// </summary>
    private UpdateItemType CreateUpdateItem(CachedExchangeCalendar cachedExchangeCalendar, BaseItemIdType itemID, IAppointmentFields appointment, BodyType? body)
    {
        List<ItemChangeDescriptionType> itemChanges;
        // For a meeting the user did not organize, only the user's own response is changed; times,
        // subject and attendees are left to the organizer.
        if (appointment.IsMeeting && !appointment.IsUserOrganizer)
        {
            // Only update MyResponse
            var myresponse = ResponseTypeType.NoResponseReceived;
            // Any RSVP status other than accept, tentative or decline leaves the response at
            // NoResponseReceived.
            switch (appointment.RsvpStatus)
            {
                case RsvpType.Accept:
                    myresponse = ResponseTypeType.Accept;
                    break;

                case RsvpType.Tentative:
                    myresponse = ResponseTypeType.Tentative;
                    break;

                case RsvpType.Decline:
                    myresponse = ResponseTypeType.Decline;
                    break;
            };

            itemChanges = new List<ItemChangeDescriptionType>()
            {
                new SetItemFieldType
                {
                    Item = new PathToUnindexedFieldType
                    {
                        FieldURI = UnindexedFieldURIType.calendarMyResponseType
                    },
                    Item1 = new CalendarItemType
                    {
                        MyResponseType = myresponse,
                        MyResponseTypeSpecified = true
                    }
                }
            };
        }
        else
        {
            // The organizer's update sets start, end, meeting time zone, all-day flag, subject and
            // location, where null is sent as an empty string, plus the reminder flag. Reminder
            // minutes, body and attendees follow below. The time zone sent is the app's current
            // zone, not the zone of the start.
            itemChanges = new List<ItemChangeDescriptionType>()
            {
                new SetItemFieldType
                {
                    Item = new PathToUnindexedFieldType
                    {
                        FieldURI =UnindexedFieldURIType.calendarStart
                    },
                    Item1 = new CalendarItemType
                    {
                        Start = CachedExchangeAppointment.WriteTZDateTime(appointment.StartDateTime)
                    }
                },
                new SetItemFieldType
                {
                    Item = new PathToUnindexedFieldType
                    {
                        FieldURI = UnindexedFieldURIType.calendarEnd
                    },
                    Item1 = new CalendarItemType
                    {
                        End = CachedExchangeAppointment.WriteTZDateTime(appointment.EndDateTime)
                    }
                },
                new SetItemFieldType
                {
                    Item = new PathToUnindexedFieldType
                    {
                        FieldURI = UnindexedFieldURIType.calendarMeetingTimeZone
                    },
                    Item1 = new CalendarItemType
                    {
                        MeetingTimeZone = new TimeZoneType
                        {
                            TimeZoneName = AppTimeZone.Instance.Current.WindowsTimeZoneId
                        }
                    }
                },
                new SetItemFieldType
                {
                    Item = new PathToUnindexedFieldType
                    {
                        FieldURI = UnindexedFieldURIType.calendarIsAllDayEvent
                    },
                    Item1 = new CalendarItemType
                    {
                        IsAllDayEvent = appointment.IsAllDay,
                        IsAllDayEventSpecified = true
                    }
                },
                new SetItemFieldType
                {
                    Item = new PathToUnindexedFieldType
                    {
                        FieldURI = UnindexedFieldURIType.itemSubject
                    },
                    Item1 = new CalendarItemType
                    {
                        Subject = appointment.Subject
                    }
                },
                new SetItemFieldType
                {
                    Item = new PathToUnindexedFieldType
                    {
                        FieldURI =  UnindexedFieldURIType.calendarLocation
                    },
                    Item1 = new CalendarItemType
                    {
                        Location = appointment.Location ?? ""
                    }
                },
                new SetItemFieldType
                {
                    Item = new PathToUnindexedFieldType
                    {
                        FieldURI =  UnindexedFieldURIType.itemReminderIsSet
                    },
                    Item1 = new CalendarItemType
                    {
                        ReminderIsSet = appointment.ReminderMinutesBeforeStart.HasValue,
                        ReminderIsSetSpecified = true
                    }
                }
            };

            // The minutes field is only sent when a reminder is set; with no reminder, only
            // ReminderIsSet = false goes out.
            if (appointment.ReminderMinutesBeforeStart.HasValue)
            {
                // The minutes are sent as an invariant-culture string; for example, 15 minutes
                // becomes "15".
                itemChanges.Add(new SetItemFieldType
                {
                    Item = new PathToUnindexedFieldType
                    {
                        FieldURI =  UnindexedFieldURIType.itemReminderMinutesBeforeStart
                    },
                    Item1 = new CalendarItemType
                    {
                        ReminderMinutesBeforeStart = appointment.ReminderMinutesBeforeStart.HasValue ? appointment.ReminderMinutesBeforeStart.Value.ToString(System.Globalization.CultureInfo.InvariantCulture) : ""
                    }
                });
            }

            // The body is always sent as plain text with the local description, so it replaces the
            // server body on every update.
            itemChanges.Add(new SetItemFieldType
            {
                Item = new PathToUnindexedFieldType
                {
                    FieldURI = UnindexedFieldURIType.itemBody
                },
                Item1 = new CalendarItemType
                {
                    Body = new BodyType
                    {
                        BodyType1 =BodyTypeType.Text,
                        Value = appointment.Description
                    }
                }
            });

            // Attendees are only written when there is at least one invitee, so an empty list
            // never clears existing attendees.
            if ((appointment.Invitees != null) && (appointment.Invitees.Count > 0))
            {
                // Every invitee is written as a required attendee; no optional attendees are sent
                // from here.
                itemChanges.Add(new SetItemFieldType
                {
                    Item = new PathToUnindexedFieldType
                    {
                        FieldURI =  UnindexedFieldURIType.calendarRequiredAttendees
                    },
                    Item1 = new CalendarItemType
                    {
                        RequiredAttendees = CachedExchangeAppointment.CreateAttendees(appointment.Invitees).ToArray()
                    }
                });
            }
        }

        // AlwaysOverwrite makes the local values win over any newer server change to the same
        // fields. With attendees present, meeting updates go to all attendees and a copy is saved.
        var updateItemRequest = new UpdateItemType()
        {
            SavedItemFolderId = new TargetFolderIdType
            {
                Item = GetCalendarExchangeID(cachedExchangeCalendar)
            },
            ConflictResolution = ConflictResolutionType.AlwaysOverwrite,
            MessageDisposition = MessageDispositionType.SendOnly,
            MessageDispositionSpecified = true,
            SendMeetingInvitationsOrCancellations = CalendarItemUpdateOperationType.SendToAllAndSaveCopy,
            SendMeetingInvitationsOrCancellationsSpecified = true,
            ItemChanges =
            [
                new ItemChangeType
                {
                    // This id may belong to a series master or to one occurrence, whichever the
                    // caller passed.
                    Item = itemID,
                    Updates =  itemChanges.ToArray()
                }
            ]
        };

        // With no invitees, no update mails are sent.
        if ((appointment.Invitees == null) || (appointment.Invitees.Count == 0))
        {
            updateItemRequest.SendMeetingInvitationsOrCancellations = CalendarItemUpdateOperationType.SendToNone;
        }
        // The caller sends the request; no server call happens in this method.
        return updateItemRequest;
    }

    /// <summary>
    /// Pushes a local change of a master or single appointment. A non-organizer's RSVP is sent
    /// first, and the full item is then re-read from the server as the new provider item.
    /// </summary>
    protected override async Task<CalendarItemType> SyncSendAppointmentUpdateToProvider(
        CachedExchangeAppointment appointment)
    {
        var calendar = appointment.Calendar as CachedExchangeCalendar;

        // When a response was sent and it was a decline, the update stops here and the old
        // provider item is returned unchanged; for accept or tentative the normal update still
        // follows.
        if (await SendMeetingResponse(_exchangeClient, appointment.ProviderItem.ItemId, appointment))
        {
            return appointment.ProviderItem;
        }

        // The id comes from the stored provider item, so the update targets the same server item
        // the sync received.
        var updateItemRequest = CreateUpdateItem(calendar, appointment.ProviderItem.ItemId, appointment, appointment.ProviderItem.Body);

        var result = (await _exchangeClient.UpdateItemAsync(updateItemRequest)).Items.Items.Cast<CalendarItemType>().ToList();

        // Indexing [0] expects the re-read to return the updated item.
        return (await GetCompleteCalendarItemContent(_exchangeClient, result))[0];
    }

    /// <summary>
    /// DeleteItem's result is not used: an item already missing on the server returns false without
    /// throwing, so the local delete completes either way.
    /// </summary>
    protected override async Task SyncSendAppointmentDeleteFromProvider(CachedExchangeAppointment appointment)
    {
        await DeleteItem(appointment.ProviderItem.ItemId);
    }

    /// <summary>
    /// Returns false when the item no longer exists on the server, and true when it was deleted or
    /// the occurrence was already removed from its series; other server errors are rethrown.
    /// </summary>
    private async Task<bool> DeleteItem(BaseItemIdType itemId)
    {
        // HardDelete removes the item permanently rather than moving it to a deleted-items folder.
        // Cancellations go to all attendees without a saved copy.
        var deleteItemRequest = new DeleteItemType()
        {
            DeleteType = DisposalType.HardDelete,
            ItemIds = new BaseItemIdType[]
            {
                itemId
            },
            SendMeetingCancellations = CalendarItemCreateOrDeleteOperationType.SendOnlyToAll,
            SendMeetingCancellationsSpecified = true
        };
        try
        {
            await _exchangeClient.DeleteItemAsync(deleteItemRequest);
        }
        catch (AccountRequestException e)
        {
            // The response code is read from the exception's Data under the ResponseCode key; when
            // that entry is absent the exception is rethrown.
            var rc = e.Data["ResponseCode"];
            if (rc != null)
            {
                // The stored value is unboxed as a ResponseCodeType, so the entry must hold that
                // enum type.
                var responseCode = (ResponseCodeType)rc;
                if (responseCode == ResponseCodeType.ErrorItemNotFound)
                {
                    return false;
                }
                if (responseCode == ResponseCodeType.ErrorCalendarOccurrenceIsDeletedFromRecurrence)
                {
                    return true;
                }
            }
            // A bare throw rethrows the original exception with its stack trace intact.
            throw;
        }
        return true;
    }

    /// <summary>
    /// Pushes a change to one occurrence of a series. The occurrence id is found by its original
    /// start, the update or RSVP is sent, and the re-read occurrence is stored on the master as a
    /// modified occurrence.
    /// </summary>
    protected override async Task SyncSendAppointmentOccurrenceUpdateToProvider(
        CachedExchangeAppointment appointment,
        CachedAppointmentOccurrenceFields appointmentOccurrenceFields)
    {
        var cachedExchangeCalendar = (CachedExchangeCalendar)appointment.Calendar;

        // A null id means no occurrence with that original start was found on the series; that
        // case goes to the error handler below.
        var occurrenceId = appointment.GetOccurrenceItemId(appointmentOccurrenceFields.OriginalStartDateTime);
        if (occurrenceId != null)
        {
            if (await SendMeetingResponse(_exchangeClient, occurrenceId, appointmentOccurrenceFields))
            {
                return;
            }

            // The body is taken from the series master's provider item, not from the occurrence.
            var updateItemRequest = CreateUpdateItem(cachedExchangeCalendar, occurrenceId, appointmentOccurrenceFields, appointment.ProviderItem.Body);
            var updateItemResponse = await _exchangeClient.UpdateItemAsync(updateItemRequest);
            // A null response is treated as the occurrence no longer existing, and nothing is
            // stored for it.
            if (updateItemResponse == null)
            {
                // Agenda item is deleted by Exchange; because of the geo-location or the timezone
                return;
            }

            // The update yields one item; Single() below throws if there is none or more than one.
            var result = updateItemResponse.Items.Items.Cast<CalendarItemType>().ToList();

            // Rebuilds the occurrence record with the new start, end and original start, so the
            // local series can find it again by its original start.
            var newModifiedOccurrenceInfo = new OccurrenceInfoType()
            {
                ItemId = result.Single().ItemId,
                Start = CachedExchangeAppointment.WriteTZDateTime(appointmentOccurrenceFields.StartDateTime),
                End = CachedExchangeAppointment.WriteTZDateTime(appointmentOccurrenceFields.EndDateTime),
                OriginalStart = CachedExchangeAppointment.WriteTZDateTime(appointmentOccurrenceFields.OriginalStartDateTime)
            };

            // The occurrence is re-read with the default fields so the stored exception carries
            // its full content.
            var calendarItem = await GetModifiedOccurences(_exchangeClient, [newModifiedOccurrenceInfo]);
            newModifiedOccurrenceInfo.CalendarItem = calendarItem.Single();

            // The master's list of modified occurrences is updated with the new record, keyed by
            // its original start.
            appointment.UpdateModifiedOccurrences(newModifiedOccurrenceInfo);
        }
        else
        {
            // No server call happens here; the unexpected-error handler is given a fixed message.
            GlobalExceptionHandler.HandleUnexpectedError("Kan geen EWS Occurrenceindex bepalen");
        }
    }

    #region Meeting

    /// <summary>
    /// Resolves any item id form, such as an occurrence id, into the concrete ItemIdType that
    /// GetItem returns. That is the type the response items below take as ReferenceItemId.
    /// </summary>
    private async Task<ItemIdType> GetItemId(ExchangeClient esb, BaseItemIdType baseItemId)
    {
        var getItemRequest = new GetItemType()
        {
            ItemIds = new BaseItemIdType[]
            {
                baseItemId
            },
            ItemShape = new ItemResponseShapeType
            {
                BaseShape = DefaultShapeNamesType.IdOnly
            }
        };
        var getItemResponses = await esb.GetItemAsync(getItemRequest);

        // Expects exactly the one requested item back; an empty response would make these indexes
        // throw.
        return getItemResponses[0].Items.Items[0].ItemId;
    }

    /// <summary>
    /// Sends accept, tentative or decline for a meeting the user did not organize. It returns true
    /// only when a decline was sent; organizers and other RSVP states get false without any server
    /// call.
    /// </summary>
    private async Task<bool> SendMeetingResponse(ExchangeClient esb, BaseItemIdType baseItemId, IAppointmentFields appointment)
    {
        var deleted = false;
        if (appointment.IsMeeting && !appointment.IsUserOrganizer)
        {
            // The extra GetItem happens only in the non-organizer branch, before the RSVP status
            // is checked.
            var itemId = await GetItemId(esb, baseItemId);
            ItemType? item = null;
            switch (appointment.RsvpStatus)
            {
                case RsvpType.Accept:
                    // All three response kinds are marked private and point to the meeting through
                    // ReferenceItemId.
                    item = new AcceptItemType
                    {
                        SensitivitySpecified = true,
                        Sensitivity = SensitivityChoicesType.Private,
                        ReferenceItemId = itemId
                    };
                    break;

                case RsvpType.Tentative:
                    item = new TentativelyAcceptItemType
                    {
                        SensitivitySpecified = true,
                        Sensitivity = SensitivityChoicesType.Private,
                        ReferenceItemId = itemId
                    };
                    break;

                case RsvpType.Decline:
                    item = new DeclineItemType
                    {
                        SensitivitySpecified = true,
                        Sensitivity = SensitivityChoicesType.Private,
                        ReferenceItemId = itemId
                    };
                    break;
            };
            // The item stays null for any RSVP state other than the three above, and then nothing
            // is sent.
            if (item != null)
            {
                var createItemRequest = new CreateItemType()
                {
                    Items = new NonEmptyArrayOfAllItemsType()
                    {
                        Items = [item]
                    },
                    MessageDisposition = MessageDispositionType.SendAndSaveCopy,
                    MessageDispositionSpecified = true
                };
                // SendAndSaveCopy sends the response to the organizer and keeps a copy in the
                // mailbox.
                await esb.CreateItemAsync(createItemRequest);

                // Only a decline reports true, which callers take as "handled, stop here".
                if (item is DeclineItemType)
                {
                    deleted = true;
                }
            }
        }
        return deleted;
    }

    /// <summary>
    /// Removes one occurrence on the server and records it locally as a deleted occurrence of the
    /// series.
    /// </summary>
    protected override async Task SyncSendAppointmentOccurrenceDeleteFromProvider(
        CachedExchangeAppointment appointment,
       CachedAppointmentOccurrenceFields appointmentOccurrenceFields)
    {
        // The occurrence is looked up by its original start, the same way as in the occurrence
        // update.
        var occurrenceId = appointment.GetOccurrenceItemId(appointmentOccurrenceFields.OriginalStartDateTime);
        if (occurrenceId != null)
        {
            // The deleted occurrence is only recorded locally when the server removal succeeded or
            // it was already removed; if the item was not found, nothing is recorded.
            if (await DeleteItem(occurrenceId))
            {
                var deletedOccurrenceInfo = new DeletedOccurrenceInfoType()
                {
                    Start = CachedExchangeAppointment.WriteTZDateTime(appointmentOccurrenceFields.OriginalStartDateTime),
                };
                appointment.UpdateDeletedOccurrences(deletedOccurrenceInfo);
            }
        }
        else
        {
            GlobalExceptionHandler.HandleUnexpectedError("Kan geen EWS Occurrenceindex bepalen");
        }
    }
    #endregion

    /// <summary>
    /// The only adjustment for this provider is a call to the base helper with false.
    /// </summary>
    protected override void CorrectProviderSpecificRecurrenceInfo(RecurrenceInfo recurrenceInfo)
    {
        SetRecurrenceInfoExactDate(recurrenceInfo, false);
    }

    #region Provider data functions
    /// <summary>
    /// Returns the item id as the string key for this provider item, as produced by GetID.
    /// </summary>
    public override string GetProviderItemID(CalendarItemType item)
    {
        return item.GetID();
    }

    public override string GetProviderItemLastUpdated(CalendarItemType item)
    {
        return item.GetLastUpdated();
    }

    /// <summary>
    /// Both contact variants throw, since contact sync is empty for this account and no contact
    /// items reach them.
    /// </summary>
    public override string GetProviderItemID(ContactItemType item)
    {
        throw ExceptionCreator.CreateNotImplementedException(nameof(GetProviderItemID));
    }

    public override string GetProviderItemLastUpdated(ContactItemType item)
    {
        throw ExceptionCreator.CreateNotImplementedException(nameof(GetProviderItemLastUpdated));
    }
    #endregion

    #region NotificationServer

    /// <summary>
    /// Sets up server push for one calendar folder. A callback id is first registered with the
    /// notification service for this account and calendar, then EWS is asked to post change events
    /// for the folder to a URL that carries that id.
    /// </summary>
    protected override async Task SubscribeCalendarNotificationsProvider(CachedExchangeCalendar cachedExchangeCalendar)
    {
        // The server pushes change notices to a callback address that holds the id registered for
        // this account and calendar.
        var callbackID = await new NotificationServerClient().RegisterSubscription(mCancellationToken, (byte)AccountType, ProviderAccountID, cachedExchangeCalendar.ProviderCalendarID);

        // The id is URL-encoded because it goes into a query string.
        var url = string.Format("{0}/Exchange/NotificationService.asmx?id={1}", "https://www.calendar-service.example", WebUtility.UrlEncode(callbackID.ToString()));

        // The subscription covers created, copied, modified, deleted and moved events in this
        // single folder only.
        var subscribeRequest = new SubscribeType()
        {
            Item = new PushSubscriptionRequestType()
            {
                EventTypes = new NotificationEventTypeType[]
                {
                    NotificationEventTypeType.CreatedEvent,
                    NotificationEventTypeType.CopiedEvent,
                    NotificationEventTypeType.ModifiedEvent,
                    NotificationEventTypeType.DeletedEvent,
                    NotificationEventTypeType.MovedEvent,
                },
                FolderIds = new BaseFolderIdType[]
                                {
                                    GetCalendarExchangeID(cachedExchangeCalendar),
                                },
                StatusFrequency = 480, // 480 minutes = 8 hours
                URL = url,
            }
        };

        // The response is not read; failures surface only as exceptions from the call.
        await _exchangeClient.SubscribeAsync(subscribeRequest);
    }
    #endregion

    /// <summary>
    /// Looks up people for a meeting invitation by name. It returns at most maxResults SMTP
    /// mailboxes, one per email address, and returns an empty list on empty input or any error.
    /// </summary>
    public async override Task<List<MeetingPerson>> SearchMeetingContacts(string searchText, int maxResults)
    {
        // Empty or null text returns no matches without a server call.
        if (string.IsNullOrEmpty(searchText))
        {
            return new List<MeetingPerson>();
        }

        try
        {
            // The search covers both the user's contacts and the directory, and returns mailbox
            // data without full contact records.
            var resolveNamesRequest = new ResolveNamesType()
            {
                SearchScope = ResolveNamesSearchScopeType.ContactsActiveDirectory,
                ReturnFullContactData = false,
                UnresolvedEntry = searchText
            };

            // The client of the last sync may be disposed already: the search runs in a scope of its own.
            using var scope = _serviceProvider.CreateScope();
            // This scope also replaces the shared _exchangeClient, and the scope is disposed when
            // the method returns.
            await CreateSyncScope(scope.ServiceProvider);
            var resolveNamesResult = await _exchangeClient.ResolveNamesAsync(resolveNamesRequest);
            var list = new List<MeetingPerson>();

            // A null resolution set or array is treated as no matches.
            if ((resolveNamesResult.ResolutionSet != null) && (resolveNamesResult.ResolutionSet.Resolution != null))
            {
                foreach (var resolution in resolveNamesResult.ResolutionSet.Resolution)
                {
                    var mailbox = resolution.Mailbox;
                    // Only SMTP mailboxes are listed, since only those give a usable email address
                    // for an invitation.
                    if ((mailbox != null) && (mailbox.RoutingType == "SMTP"))
                    {
                        var person = new MeetingPerson
                        {
                            DisplayName = mailbox.Name,
                            EmailAddress = mailbox.EmailAddress
                        };
                        list.Add(person);
                    }
                }
            }

            // Remove duplicate EmailAdresses
            list = list.GroupBy(c => c.EmailAddress).Select(c => c.First()).ToList();
            // Duplicates are removed before the limit is applied. For example, 7 mailboxes with 2
            // repeated addresses leave 5, and maxResults 3 returns the first 3 of those in server
            // order.
            return list.Take(maxResults).ToList();
        }
        catch (Exception)
        {
            // Any exception, whether from the scope setup or the server call, yields an empty list
            // instead of reaching the caller.
            return new List<MeetingPerson>();
        }
    }
}
