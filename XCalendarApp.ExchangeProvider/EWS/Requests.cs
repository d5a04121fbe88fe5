/*
 * XmlSerializer shapes for the requests EwsClient posts. The members of each request land in the
 * messages namespace, while the folder, item and id content inside them comes from types-namespace
 * classes, e.g. <m:SavedItemFolderId><t:DistinguishedFolderId Id="…"/></m:SavedItemFolderId>. Enum
 * attributes that have a Specified flag are written only when the flag is true; those without one
 * are always written.
 */
using System;
using System.Xml.Serialization;

namespace XCalendarApp.ExchangeProvider.EWS
{
    // The requests of the operations the provider calls. Each is written as the body of a SOAP
    // envelope under the operation's element name (XmlRoot).

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    [XmlRoot("CreateItem", Namespace = EwsNamespaces.Messages)]
    public class CreateItemType
    {
        /// <summary>
        /// Null omits the element, and no folder id is sent.
        /// </summary>
        public TargetFolderIdType SavedItemFolderId { get; set; }

        public NonEmptyArrayOfAllItemsType Items { get; set; }

        [XmlAttribute]
        public MessageDispositionType MessageDisposition { get; set; }

        /// <summary>
        /// When false, no MessageDisposition attribute is sent, whatever value the enum holds.
        /// </summary>
        [XmlIgnore]
        public bool MessageDispositionSpecified { get; set; }

        [XmlAttribute]
        public CalendarItemCreateOrDeleteOperationType SendMeetingInvitations { get; set; }

        [XmlIgnore]
        public bool SendMeetingInvitationsSpecified { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    [XmlRoot("UpdateItem", Namespace = EwsNamespaces.Messages)]
    public class UpdateItemType
    {
        public TargetFolderIdType SavedItemFolderId { get; set; }

        /// <summary>
        /// The ItemChanges wrapper is in the messages namespace, and each ItemChange entry is in
        /// the types namespace.
        /// </summary>
        [XmlArrayItem("ItemChange", Namespace = EwsNamespaces.Types, IsNullable = false)]
        public ItemChangeType[] ItemChanges { get; set; }

        /// <summary>
        /// There is no Specified flag, so this attribute is written on every request, holding the
        /// enum's default when never set.
        /// </summary>
        [XmlAttribute]
        public ConflictResolutionType ConflictResolution { get; set; }

        [XmlAttribute]
        public MessageDispositionType MessageDisposition { get; set; }

        [XmlIgnore]
        public bool MessageDispositionSpecified { get; set; }

        [XmlAttribute]
        public CalendarItemUpdateOperationType SendMeetingInvitationsOrCancellations { get; set; }

        [XmlIgnore]
        public bool SendMeetingInvitationsOrCancellationsSpecified { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    [XmlRoot("DeleteItem", Namespace = EwsNamespaces.Messages)]
    public class DeleteItemType
    {
        /// <summary>
        /// Each entry's class picks its element: an ItemIdType gives &lt;t:ItemId Id="…"/&gt; and
        /// an OccurrenceItemIdType gives &lt;t:OccurrenceItemId RecurringMasterId="…"
        /// InstanceIndex="2"/&gt;, all under &lt;m:ItemIds&gt;.
        /// </summary>
        [XmlArrayItem("ItemId", typeof(ItemIdType), Namespace = EwsNamespaces.Types, IsNullable = false)]
        [XmlArrayItem("OccurrenceItemId", typeof(OccurrenceItemIdType), Namespace = EwsNamespaces.Types, IsNullable = false)]
        public BaseItemIdType[] ItemIds { get; set; }

        /// <summary>
        /// Always written as an attribute, like ConflictResolution on UpdateItem.
        /// </summary>
        [XmlAttribute]
        public DisposalType DeleteType { get; set; }

        [XmlAttribute]
        public CalendarItemCreateOrDeleteOperationType SendMeetingCancellations { get; set; }

        [XmlIgnore]
        public bool SendMeetingCancellationsSpecified { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    [XmlRoot("GetItem", Namespace = EwsNamespaces.Messages)]
    public class GetItemType
    {
        public ItemResponseShapeType ItemShape { get; set; }

        [XmlArrayItem("ItemId", typeof(ItemIdType), Namespace = EwsNamespaces.Types, IsNullable = false)]
        [XmlArrayItem("OccurrenceItemId", typeof(OccurrenceItemIdType), Namespace = EwsNamespaces.Types, IsNullable = false)]
        public BaseItemIdType[] ItemIds { get; set; }
    }

    /// <summary>
    /// Traversal is required by the schema; it stays Shallow, so only the direct subfolders are
    /// listed.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    [XmlRoot("FindFolder", Namespace = EwsNamespaces.Messages)]
    public class FindFolderType
    {
        public FolderResponseShapeType FolderShape { get; set; }

        /// <summary>
        /// Parent folders are listed like DeleteItem's ids: each entry's class picks FolderId or
        /// DistinguishedFolderId.
        /// </summary>
        [XmlArrayItem("FolderId", typeof(FolderIdType), Namespace = EwsNamespaces.Types, IsNullable = false)]
        [XmlArrayItem("DistinguishedFolderId", typeof(DistinguishedFolderIdType), Namespace = EwsNamespaces.Types, IsNullable = false)]
        public BaseFolderIdType[] ParentFolderIds { get; set; }

        [XmlAttribute]
        public FolderQueryTraversalType Traversal { get; set; }
    }

    /// <summary>
    /// Without SyncState the server answers from the beginning of the folder.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    [XmlRoot("SyncFolderItems", Namespace = EwsNamespaces.Messages)]
    public class SyncFolderItemsType
    {
        public ItemResponseShapeType ItemShape { get; set; }

        public TargetFolderIdType SyncFolderId { get; set; }

        /// <summary>
        /// Pass the SyncState of the previous answer here to continue from there; null leaves the
        /// element out.
        /// </summary>
        public string SyncState { get; set; }

        /// <summary>
        /// An int with no Specified flag, so 0 is sent as
        /// &lt;m:MaxChangesReturned&gt;0&lt;/m:MaxChangesReturned&gt;.
        /// </summary>
        public int MaxChangesReturned { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    [XmlRoot("ResolveNames", Namespace = EwsNamespaces.Messages)]
    public class ResolveNamesType
    {
        public string UnresolvedEntry { get; set; }

        /// <summary>
        /// A bool attribute with no Specified flag, written as "true" or "false" on every request.
        /// </summary>
        [XmlAttribute]
        public bool ReturnFullContactData { get; set; }

        [XmlAttribute]
        public ResolveNamesSearchScopeType SearchScope { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    [XmlRoot("Subscribe", Namespace = EwsNamespaces.Messages)]
    public class SubscribeType
    {
        /// <summary>
        /// Only a push subscription can be written, and its element name is
        /// PushSubscriptionRequest.
        /// </summary>
        [XmlElement("PushSubscriptionRequest", typeof(PushSubscriptionRequestType))]
        public BaseSubscriptionRequestType Item { get; set; }
    }

    /// <summary>
    /// This class has no members, so it serializes as an empty &lt;m:Unsubscribe/&gt;.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    [XmlRoot("Unsubscribe", Namespace = EwsNamespaces.Messages)]
    public class UnsubscribeType
    {
    }

    /// <summary>
    /// Asks for the out-of-office settings of the mailbox.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = EwsNamespaces.Messages)]
    [XmlRoot(Namespace = EwsNamespaces.Messages, IsNullable = false)]
    public class GetUserOofSettingsRequest
    {
        /// <summary>
        /// The root takes the class name, GetUserOofSettingsRequest, in the messages namespace,
        /// while Mailbox and its Address are in the types namespace:
        /// &lt;m:GetUserOofSettingsRequest&gt;&lt;t:Mailbox&gt;&lt;t:Address&gt;…&lt;/t:Address&gt;&lt;/t:Mailbox&gt;&lt;/m:GetUserOofSettingsRequest&gt;.
        /// </summary>
        [XmlElement(Namespace = EwsNamespaces.Types)]
        public EmailAddress Mailbox { get; set; }
    }
}
