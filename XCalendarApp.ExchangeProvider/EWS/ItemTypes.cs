/*
 * XmlSerializer shapes for EWS items and the values inside them, all in the types namespace. Base
 * classes combine with XmlElement and XmlArrayItem lists, so the element name chooses the concrete
 * class on reading and the runtime class chooses the name on writing. A value-type member paired
 * with an XmlIgnore'd Specified flag is written only when the flag is true, and the serializer
 * sets the flag when it reads that element.
 */
using System;
using System.Xml.Serialization;

namespace XCalendarApp.ExchangeProvider.EWS
{
    /// <summary>
    /// An empty base, so one id array can hold both ItemId and OccurrenceItemId entries; the lists
    /// in the request classes map each class to its element.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public abstract class BaseItemIdType
    {
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class ItemIdType : BaseItemIdType
    {
        [XmlAttribute]
        public string Id { get; set; }

        /// <summary>
        /// A null ChangeKey leaves this attribute out, and a null Id does the same for Id.
        /// </summary>
        [XmlAttribute]
        public string ChangeKey { get; set; }
    }

    /// <summary>
    /// Addresses one occurrence of a recurring master by its index in the series.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class OccurrenceItemIdType : BaseItemIdType
    {
        [XmlAttribute]
        public string RecurringMasterId { get; set; }

        [XmlAttribute]
        public string ChangeKey { get; set; }

        /// <summary>
        /// This has no Specified flag, so it is always written, 0 included.
        /// </summary>
        [XmlAttribute]
        public int InstanceIndex { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class BodyType
    {
        /// <summary>
        /// Renamed in C# because a member cannot share the name of its enclosing type; in XML it is
        /// still the BodyType attribute.
        /// </summary>
        [XmlAttribute("BodyType")]
        public BodyTypeType BodyType1 { get; set; }

        /// <summary>
        /// The body content becomes the element's text, e.g. &lt;t:Body
        /// BodyType="…"&gt;Hello&lt;/t:Body&gt;.
        /// </summary>
        [XmlText]
        public string Value { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class EmailAddressType
    {
        public string Name { get; set; }

        public string EmailAddress { get; set; }

        public string RoutingType { get; set; }

        public MailboxTypeType MailboxType { get; set; }

        /// <summary>
        /// When false, the MailboxType element is left out; the serializer sets it when an answer
        /// contains MailboxType.
        /// </summary>
        [XmlIgnore]
        public bool MailboxTypeSpecified { get; set; }
    }

    /// <summary>
    /// The mailbox of a user as the availability and out-of-office operations take it.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class EmailAddress
    {
        public string Address { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class SingleRecipientType
    {
        /// <summary>
        /// The property is named Item, but the element is Mailbox, e.g.
        /// &lt;t:Organizer&gt;&lt;t:Mailbox&gt;…&lt;/t:Mailbox&gt;&lt;/t:Organizer&gt;.
        /// </summary>
        [XmlElement("Mailbox")]
        public EmailAddressType Item { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class AttendeeType
    {
        public EmailAddressType Mailbox { get; set; }

        public ResponseTypeType ResponseType { get; set; }

        [XmlIgnore]
        public bool ResponseTypeSpecified { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class TimeZoneType
    {
        [XmlAttribute]
        public string TimeZoneName { get; set; }
    }

    /// <summary>
    /// This class has no members, so reading an attachment keeps only its kind, FileAttachment or
    /// ItemAttachment, and none of its content.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class AttachmentType
    {
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class FileAttachmentType : AttachmentType
    {
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class ItemAttachmentType : AttachmentType
    {
    }

    /// <summary>
    /// Members are declared in the order of the schema's sequence, which is the order they are
    /// written in.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class ItemType
    {
        public ItemIdType ItemId { get; set; }

        public string Subject { get; set; }

        public SensitivityChoicesType Sensitivity { get; set; }

        /// <summary>
        /// Sensitivity stays out of the XML unless this is true, whatever value Sensitivity holds.
        /// </summary>
        [XmlIgnore]
        public bool SensitivitySpecified { get; set; }

        public BodyType Body { get; set; }

        /// <summary>
        /// Wrapped in &lt;t:Attachments&gt;; each entry's class picks FileAttachment or
        /// ItemAttachment as its element name.
        /// </summary>
        [XmlArrayItem("FileAttachment", typeof(FileAttachmentType), IsNullable = false)]
        [XmlArrayItem("ItemAttachment", typeof(ItemAttachmentType), IsNullable = false)]
        public AttachmentType[] Attachments { get; set; }

        public bool ReminderIsSet { get; set; }

        /// <summary>
        /// With ReminderIsSet false and this flag false, nothing is written; with the flag true,
        /// &lt;t:ReminderIsSet&gt;false&lt;/t:ReminderIsSet&gt; is written.
        /// </summary>
        [XmlIgnore]
        public bool ReminderIsSetSpecified { get; set; }

        /// <summary>
        /// Kept as the element's text; null omits the element.
        /// </summary>
        public string ReminderMinutesBeforeStart { get; set; }

        public string DisplayCc { get; set; }

        public string DisplayTo { get; set; }

        public DateTime LastModifiedTime { get; set; }

        /// <summary>
        /// After reading, this is true only when the answer contained LastModifiedTime; otherwise
        /// the DateTime stays at its default.
        /// </summary>
        [XmlIgnore]
        public bool LastModifiedTimeSpecified { get; set; }
    }

    /// <summary>
    /// Start, End and the occurrence times are kept as the UTC strings the server sends
    /// (yyyy-MM-ddTHH:mm:ssZ).
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class CalendarItemType : ItemType
    {
        /// <summary>
        /// These members are written after all ItemType members, because XmlSerializer emits base
        /// class members first.
        /// </summary>
        public string Start { get; set; }

        public string End { get; set; }

        public bool IsAllDayEvent { get; set; }

        [XmlIgnore]
        public bool IsAllDayEventSpecified { get; set; }

        public string Location { get; set; }

        public bool IsMeeting { get; set; }

        [XmlIgnore]
        public bool IsMeetingSpecified { get; set; }

        public bool IsCancelled { get; set; }

        [XmlIgnore]
        public bool IsCancelledSpecified { get; set; }

        /// <summary>
        /// Renamed because the class itself is CalendarItemType; the element keeps the name
        /// CalendarItemType.
        /// </summary>
        [XmlElement("CalendarItemType")]
        public CalendarItemTypeType CalendarItemType1 { get; set; }

        [XmlIgnore]
        public bool CalendarItemType1Specified { get; set; }

        public ResponseTypeType MyResponseType { get; set; }

        [XmlIgnore]
        public bool MyResponseTypeSpecified { get; set; }

        public SingleRecipientType Organizer { get; set; }

        /// <summary>
        /// Each attendee is an Attendee element inside RequiredAttendees, or inside
        /// OptionalAttendees below; a null array writes no wrapper.
        /// </summary>
        [XmlArrayItem("Attendee", IsNullable = false)]
        public AttendeeType[] RequiredAttendees { get; set; }

        [XmlArrayItem("Attendee", IsNullable = false)]
        public AttendeeType[] OptionalAttendees { get; set; }

        /// <summary>
        /// Holds the pattern and range of a series; null writes no Recurrence element.
        /// </summary>
        public RecurrenceType Recurrence { get; set; }

        /// <summary>
        /// Each modified occurrence is an Occurrence element and each deleted one a
        /// DeletedOccurrence element, under their wrapper elements.
        /// </summary>
        [XmlArrayItem("Occurrence", IsNullable = false)]
        public OccurrenceInfoType[] ModifiedOccurrences { get; set; }

        [XmlArrayItem("DeletedOccurrence", IsNullable = false)]
        public DeletedOccurrenceInfoType[] DeletedOccurrences { get; set; }

        public TimeZoneType MeetingTimeZone { get; set; }

        public string MeetingWorkspaceUrl { get; set; }

        public string NetShowUrl { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class ContactItemType : ItemType
    {
    }

    /// <summary>
    /// Base of the meeting responses; ReferenceItemId names the meeting that is answered.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public abstract class WellKnownResponseObjectType : ItemType
    {
        /// <summary>
        /// Written as &lt;t:ReferenceItemId Id="…" ChangeKey="…"/&gt; after all ItemType members.
        /// </summary>
        public ItemIdType ReferenceItemId { get; set; }
    }

    /// <summary>
    /// NonEmptyArrayOfAllItemsType writes this class as an AcceptItem element;
    /// TentativelyAcceptItem and DeclineItem follow the same rule.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class AcceptItemType : WellKnownResponseObjectType
    {
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class TentativelyAcceptItemType : WellKnownResponseObjectType
    {
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class DeclineItemType : WellKnownResponseObjectType
    {
    }

    /// <summary>
    /// A modified occurrence of a recurring master. CalendarItem is not part of the server's
    /// answer: the provider fetches the occurrence's content and keeps it here, so it is stored
    /// together with the master.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class OccurrenceInfoType
    {
        public ItemIdType ItemId { get; set; }

        public string Start { get; set; }

        public string End { get; set; }

        /// <summary>
        /// OriginalStart is the start the occurrence had in the series; Start and End are its
        /// current times.
        /// </summary>
        public string OriginalStart { get; set; }

        public CalendarItemType CalendarItem { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class DeletedOccurrenceInfoType
    {
        /// <summary>
        /// Only the start of the removed occurrence is kept.
        /// </summary>
        public string Start { get; set; }
    }

    /// <summary>
    /// The item elements an item list holds.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class NonEmptyArrayOfAllItemsType
    {
        /// <summary>
        /// On writing, an entry's runtime class picks the name: a CalendarItemType entry becomes
        /// &lt;t:CalendarItem&gt;, a plain ItemType &lt;t:Item&gt;, an AcceptItemType
        /// &lt;t:AcceptItem&gt;. On reading, the name picks the class.
        /// </summary>
        [XmlElement("Item", typeof(ItemType))]
        [XmlElement("CalendarItem", typeof(CalendarItemType))]
        [XmlElement("Contact", typeof(ContactItemType))]
        [XmlElement("AcceptItem", typeof(AcceptItemType))]
        [XmlElement("TentativelyAcceptItem", typeof(TentativelyAcceptItemType))]
        [XmlElement("DeclineItem", typeof(DeclineItemType))]
        public ItemType[] Items { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class ArrayOfRealItemsType
    {
        /// <summary>
        /// Only Item, CalendarItem and Contact elements are read into entries; the meeting response
        /// classes are not listed here.
        /// </summary>
        [XmlElement("Item", typeof(ItemType))]
        [XmlElement("CalendarItem", typeof(CalendarItemType))]
        [XmlElement("Contact", typeof(ContactItemType))]
        public ItemType[] Items { get; set; }
    }
}
