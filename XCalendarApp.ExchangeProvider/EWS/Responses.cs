/*
 * XmlSerializer shapes for the answers EwsClient reads out of the SOAP body. Each operation's root
 * class holds a ResponseMessages list whose entries are typed by element name. The entry classes
 * share ResponseClass, ResponseCode and MessageText through ResponseMessageType. The out-of-office
 * answer instead carries a single ResponseMessage.
 */
using System;
using System.Xml.Serialization;

namespace XCalendarApp.ExchangeProvider.EWS
{
    /// <summary>
    /// The outcome of one request entry. ResponseCode is only meaningful when the server sent it
    /// (ResponseCodeSpecified).
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    public class ResponseMessageType
    {
        public string MessageText { get; set; }

        public ResponseCodeType ResponseCode { get; set; }

        [XmlIgnore]
        public bool ResponseCodeSpecified { get; set; }

        /// <summary>
        /// An attribute with no Specified flag; when the answer lacks it, the enum default remains.
        /// </summary>
        [XmlAttribute]
        public ResponseClassType ResponseClass { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    public class ItemInfoResponseMessageType : ResponseMessageType
    {
        /// <summary>
        /// The items the operation returned or changed, read as Item, CalendarItem or Contact
        /// entries.
        /// </summary>
        public ArrayOfRealItemsType Items { get; set; }
    }

    /// <summary>
    /// Adds no members, so UpdateItem messages are read with the same fields as create and get
    /// messages.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    public class UpdateItemResponseMessageType : ItemInfoResponseMessageType
    {
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    public class FindFolderResponseMessageType : ResponseMessageType
    {
        /// <summary>
        /// The folders found, under RootFolder's Folders wrapper.
        /// </summary>
        public FindFolderParentType RootFolder { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    public class SyncFolderItemsResponseMessageType : ResponseMessageType
    {
        /// <summary>
        /// Feed this into the next SyncFolderItemsType.SyncState to continue the sync where this
        /// answer stopped.
        /// </summary>
        public string SyncState { get; set; }

        public SyncFolderItemsChangesType Changes { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    public class ResolveNamesResponseMessageType : ResponseMessageType
    {
        /// <summary>
        /// The resolved mailboxes, one Resolution entry per match.
        /// </summary>
        public ArrayOfResolutionType ResolutionSet { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    public class SubscribeResponseMessageType : ResponseMessageType
    {
    }

    /// <summary>
    /// One response message per request entry, in request order.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    public class ArrayOfResponseMessagesType
    {
        /// <summary>
        /// Several element names share a class: CreateItemResponseMessage and
        /// GetItemResponseMessage both read as ItemInfoResponseMessageType, and
        /// DeleteItemResponseMessage and UnsubscribeResponseMessage both read as
        /// ResponseMessageType. The class alone therefore does not tell which element was read.
        /// </summary>
        [XmlElement("CreateItemResponseMessage", typeof(ItemInfoResponseMessageType))]
        [XmlElement("DeleteItemResponseMessage", typeof(ResponseMessageType))]
        [XmlElement("FindFolderResponseMessage", typeof(FindFolderResponseMessageType))]
        [XmlElement("GetItemResponseMessage", typeof(ItemInfoResponseMessageType))]
        [XmlElement("ResolveNamesResponseMessage", typeof(ResolveNamesResponseMessageType))]
        [XmlElement("SubscribeResponseMessage", typeof(SubscribeResponseMessageType))]
        [XmlElement("SyncFolderItemsResponseMessage", typeof(SyncFolderItemsResponseMessageType))]
        [XmlElement("UnsubscribeResponseMessage", typeof(ResponseMessageType))]
        [XmlElement("UpdateItemResponseMessage", typeof(UpdateItemResponseMessageType))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public ResponseMessageType[] Items { get; set; }

        /// <summary>
        /// Filled in parallel with Items by the serializer through XmlChoiceIdentifier: entry i
        /// names the element that Items[i] was read from.
        /// </summary>
        [XmlElement("ItemsElementName")]
        [XmlIgnore]
        public ItemsChoiceType3[] ItemsElementName { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    public abstract class BaseResponseMessageType
    {
        /// <summary>
        /// Each root class below inherits only this list, and its XmlRoot name must match the first
        /// element of the SOAP body, or the Deserialize call in ReadBody fails.
        /// </summary>
        public ArrayOfResponseMessagesType ResponseMessages { get; set; }
    }

    // The answers of the operations, read from the body of the SOAP envelope under their element
    // names (XmlRoot).

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    [XmlRoot("CreateItemResponse", Namespace = EwsNamespaces.Messages)]
    public class CreateItemResponseType : BaseResponseMessageType
    {
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    [XmlRoot("UpdateItemResponse", Namespace = EwsNamespaces.Messages)]
    public class UpdateItemResponseType : BaseResponseMessageType
    {
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    [XmlRoot("DeleteItemResponse", Namespace = EwsNamespaces.Messages)]
    public class DeleteItemResponseType : BaseResponseMessageType
    {
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    [XmlRoot("GetItemResponse", Namespace = EwsNamespaces.Messages)]
    public class GetItemResponseType : BaseResponseMessageType
    {
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    [XmlRoot("FindFolderResponse", Namespace = EwsNamespaces.Messages)]
    public class FindFolderResponseType : BaseResponseMessageType
    {
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    [XmlRoot("SyncFolderItemsResponse", Namespace = EwsNamespaces.Messages)]
    public class SyncFolderItemsResponseType : BaseResponseMessageType
    {
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    [XmlRoot("ResolveNamesResponse", Namespace = EwsNamespaces.Messages)]
    public class ResolveNamesResponseType : BaseResponseMessageType
    {
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    [XmlRoot("SubscribeResponse", Namespace = EwsNamespaces.Messages)]
    public class SubscribeResponseType : BaseResponseMessageType
    {
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Messages)]
    [XmlRoot("UnsubscribeResponse", Namespace = EwsNamespaces.Messages)]
    public class UnsubscribeResponseType : BaseResponseMessageType
    {
    }

    /// <summary>
    /// The root element name is the class name, GetUserOofSettingsResponse, because XmlRoot gives
    /// none.
    /// </summary>
    [Serializable]
    [XmlType(AnonymousType = true, Namespace = EwsNamespaces.Messages)]
    [XmlRoot(Namespace = EwsNamespaces.Messages, IsNullable = false)]
    public class GetUserOofSettingsResponse
    {
        /// <summary>
        /// A single ResponseMessage element rather than a ResponseMessages list.
        /// </summary>
        public ResponseMessageType ResponseMessage { get; set; }
    }
}
