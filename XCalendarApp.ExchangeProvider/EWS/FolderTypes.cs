/*
 * XmlSerializer shapes for EWS folder ids and folders in the types namespace. Abstract bases let
 * one property or array hold either a FolderId or a DistinguishedFolderId, and the element name
 * written or read picks the concrete class.
 */
using System;
using System.Xml.Serialization;

namespace XCalendarApp.ExchangeProvider.EWS
{
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public abstract class BaseFolderIdType
    {
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class FolderIdType : BaseFolderIdType
    {
        [XmlAttribute]
        public string Id { get; set; }
    }

    /// <summary>
    /// A well-known folder of the mailbox, addressed by name instead of id.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class DistinguishedFolderIdType : BaseFolderIdType
    {
        [XmlAttribute]
        public DistinguishedFolderIdNameType Id { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class TargetFolderIdType
    {
        /// <summary>
        /// A FolderIdType entry writes &lt;t:FolderId Id="…"/&gt;; a DistinguishedFolderIdType
        /// entry writes &lt;t:DistinguishedFolderId Id="…"/&gt; with the enum name as the value.
        /// </summary>
        [XmlElement("FolderId", typeof(FolderIdType))]
        [XmlElement("DistinguishedFolderId", typeof(DistinguishedFolderIdType))]
        public BaseFolderIdType Item { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public abstract class BaseFolderType
    {
        public FolderIdType FolderId { get; set; }

        public string DisplayName { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class CalendarFolderType : BaseFolderType
    {
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class FindFolderParentType
    {
        /// <summary>
        /// Only CalendarFolder elements are mapped to entries, and the array is wrapped in a
        /// Folders element.
        /// </summary>
        [XmlArrayItem("CalendarFolder", typeof(CalendarFolderType), IsNullable = false)]
        public BaseFolderType[] Folders { get; set; }
    }
}
