/*
 * Defines the XML shape of an EWS push subscription request: the base type names the folders to
 * watch and the event kinds to report, and the push type adds where and how often the server
 * reports.
 */
using System;
using System.Xml.Serialization;

namespace XCalendarApp.ExchangeProvider.EWS
{
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public abstract class BaseSubscriptionRequestType
    {
        /// <summary>
        /// Each folder id is written as a FolderId or DistinguishedFolderId element, according to
        /// its runtime type.
        /// </summary>
        [XmlArrayItem("FolderId", typeof(FolderIdType), IsNullable = false)]
        [XmlArrayItem("DistinguishedFolderId", typeof(DistinguishedFolderIdType), IsNullable = false)]
        public BaseFolderIdType[] FolderIds { get; set; }

        [XmlArrayItem("EventType", IsNullable = false)]
        public NotificationEventTypeType[] EventTypes { get; set; }
    }

    /// <summary>
    /// The server posts the events to URL, and a status message every StatusFrequency minutes.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class PushSubscriptionRequestType : BaseSubscriptionRequestType
    {
        /// <summary>
        /// As an int, it is always written; an unset value is sent as 0.
        /// </summary>
        public int StatusFrequency { get; set; }

        public string URL { get; set; }
    }
}
