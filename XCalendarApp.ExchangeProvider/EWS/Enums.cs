/*
 * Declares the enums that the EWS request and response classes carry, so XmlSerializer writes and
 * reads each value as XML text. A member's identifier is its text unless XmlEnum gives another,
 * and each XmlType places the enum in the types or messages namespace of EwsNamespaces.
 */
using System;
using System.Xml.Serialization;

namespace XCalendarApp.ExchangeProvider.EWS
{
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public enum UnindexedFieldURIType
    {
        /// <summary>
        /// The XmlEnum string is the text in a FieldURI path; for example, itemSubject is sent as
        /// item:Subject. The member name itself never reaches the XML, but the strings must match
        /// exactly.
        /// </summary>
        [XmlEnum("item:Subject")]
        itemSubject,
        [XmlEnum("item:Sensitivity")]
        itemSensitivity,
        [XmlEnum("item:Body")]
        itemBody,
        [XmlEnum("item:Importance")]
        itemImportance,
        [XmlEnum("item:ReminderIsSet")]
        itemReminderIsSet,
        [XmlEnum("item:ReminderMinutesBeforeStart")]
        itemReminderMinutesBeforeStart,
        [XmlEnum("calendar:Start")]
        calendarStart,
        [XmlEnum("calendar:End")]
        calendarEnd,
        [XmlEnum("calendar:IsAllDayEvent")]
        calendarIsAllDayEvent,
        [XmlEnum("calendar:LegacyFreeBusyStatus")]
        calendarLegacyFreeBusyStatus,
        [XmlEnum("calendar:Location")]
        calendarLocation,
        [XmlEnum("calendar:IsMeeting")]
        calendarIsMeeting,
        [XmlEnum("calendar:IsCancelled")]
        calendarIsCancelled,
        [XmlEnum("calendar:IsRecurring")]
        calendarIsRecurring,
        [XmlEnum("calendar:IsResponseRequested")]
        calendarIsResponseRequested,
        [XmlEnum("calendar:CalendarItemType")]
        calendarCalendarItemType,
        [XmlEnum("calendar:MyResponseType")]
        calendarMyResponseType,
        [XmlEnum("calendar:Organizer")]
        calendarOrganizer,
        [XmlEnum("calendar:RequiredAttendees")]
        calendarRequiredAttendees,
        [XmlEnum("calendar:OptionalAttendees")]
        calendarOptionalAttendees,
        [XmlEnum("calendar:TimeZone")]
        calendarTimeZone,
        [XmlEnum("calendar:Recurrence")]
        calendarRecurrence,
        [XmlEnum("calendar:ModifiedOccurrences")]
        calendarModifiedOccurrences,
        [XmlEnum("calendar:DeletedOccurrences")]
        calendarDeletedOccurrences,
        [XmlEnum("calendar:MeetingTimeZone")]
        calendarMeetingTimeZone,
        [XmlEnum("calendar:MeetingWorkspaceUrl")]
        calendarMeetingWorkspaceUrl,
        [XmlEnum("calendar:NetShowUrl")]
        calendarNetShowUrl,
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public enum DayOfWeekType
    {
        /// <summary>
        /// Sunday to Saturday have the values 0 to 6, as System.DayOfWeek does, but the XML carries
        /// only the names. Day, Weekday and WeekendDay stand for groups of days rather than one
        /// day.
        /// </summary>
        Sunday,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday,
        Day,
        Weekday,
        WeekendDay,
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public enum DayOfWeekIndexType
    {
        First,
        Second,
        Third,
        Fourth,
        Last,
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public enum MonthNamesType
    {
        /// <summary>
        /// January has the value 0, while DateTime.Month gives 1 for January, so the numbers differ
        /// by one; only the names appear in the XML.
        /// </summary>
        January,
        February,
        March,
        April,
        May,
        June,
        July,
        August,
        September,
        October,
        November,
        December,
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public enum ResponseTypeType
    {
        Unknown,
        Organizer,
        Tentative,
        Accept,
        Decline,
        NoResponseReceived,
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public enum ResponseClassType
    {
        Success,
        Warning,
        Error,
    }

    /// <summary>
    /// NoError and the name resolution codes are what successful answers carry; the others are
    /// the errors the provider reacts to.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    public enum ResponseCodeType
    {
        /// <summary>
        /// XmlSerializer throws when it reads a text that matches no member. Each response code to
        /// be read therefore needs a member spelled exactly as the server writes it. Like
        /// ItemsChoiceType3, this enum is typed in the messages namespace.
        /// </summary>
        NoError,
        ErrorAccountDisabled,
        ErrorCalendarOccurrenceIsDeletedFromRecurrence,
        ErrorInvalidPropertyForOperation,
        ErrorInvalidPropertyRequest,
        ErrorInvalidRecipients,
        ErrorInvalidSyncStateData,
        ErrorItemNotFound,
        ErrorNameResolutionMultipleResults,
        ErrorNameResolutionNoResults,
        ErrorPasswordChangeRequired,
        ErrorPasswordExpired,
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public enum CalendarItemTypeType
    {
        /// <summary>
        /// Occurrence and Exception are single instances of a series whose RecurringMaster holds
        /// the pattern; Single is an item with no recurrence.
        /// </summary>
        Single,
        Occurrence,
        Exception,
        RecurringMaster,
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public enum BodyTypeType
    {
        HTML,
        Text,
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public enum BodyTypeResponseType
    {
        /// <summary>
        /// Best only appears in this request-side type and lets the server pick the format; a body
        /// itself is HTML or Text.
        /// </summary>
        Best,
        HTML,
        Text,
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public enum DefaultShapeNamesType
    {
        IdOnly,
        Default,
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public enum DisposalType
    {
        /// <summary>
        /// HardDelete is the only declared disposal, so deletes made through this enum remove the
        /// item permanently.
        /// </summary>
        HardDelete,
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public enum ConflictResolutionType
    {
        AlwaysOverwrite,
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public enum MessageDispositionType
    {
        SendOnly,
        SendAndSaveCopy,
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public enum CalendarItemCreateOrDeleteOperationType
    {
        /// <summary>
        /// SendToNone changes only the owner's calendar, while the Send values also mail the
        /// attendees. The SaveCopy variants keep a copy of that mail.
        /// </summary>
        SendToNone,
        SendOnlyToAll,
        SendToAllAndSaveCopy,
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public enum CalendarItemUpdateOperationType
    {
        SendToNone,
        SendToAllAndSaveCopy,
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public enum SensitivityChoicesType
    {
        Normal,
        Personal,
        Private,
        Confidential,
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public enum MailboxTypeType
    {
        Unknown,
        OneOff,
        Mailbox,
        PublicDL,
        PrivateDL,
        Contact,
        PublicFolder,
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public enum DistinguishedFolderIdNameType
    {
        /// <summary>
        /// The lowercase identifier is itself the XML text that names the distinguished calendar
        /// folder, so its spelling must stay as it is.
        /// </summary>
        calendar,
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public enum FolderQueryTraversalType
    {
        Shallow,
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public enum NotificationEventTypeType
    {
        CopiedEvent,
        CreatedEvent,
        DeletedEvent,
        ModifiedEvent,
        MovedEvent,
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public enum ResolveNamesSearchScopeType
    {
        ContactsActiveDirectory,
    }

    /// <summary>
    /// Element names of the changes in a SyncFolderItems answer.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types, IncludeInSchema = false)]
    public enum ItemsChoiceType2
    {
        /// <summary>
        /// Each ItemsElementName entry of SyncFolderItemsChangesType names the element of the Items
        /// entry at the same index. Create and Update share one class and are told apart only by
        /// this value. The member names must equal those XmlElement names.
        /// </summary>
        Create,
        Delete,
        ReadFlagChange,
        Update,
    }

    /// <summary>
    /// Element names of the response messages in an answer.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages, IncludeInSchema = false)]
    public enum ItemsChoiceType3
    {
        /// <summary>
        /// The member names are the element names of the response messages. IncludeInSchema = false
        /// keeps the enum out of generated schemas, because it only drives element choice.
        /// </summary>
        CreateItemResponseMessage,
        DeleteItemResponseMessage,
        FindFolderResponseMessage,
        GetItemResponseMessage,
        ResolveNamesResponseMessage,
        SubscribeResponseMessage,
        SyncFolderItemsResponseMessage,
        UnsubscribeResponseMessage,
        UpdateItemResponseMessage,
    }
}
