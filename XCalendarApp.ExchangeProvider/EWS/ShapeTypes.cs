using System;
using System.Xml.Serialization;

namespace XCalendarApp.ExchangeProvider.EWS
{
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public abstract class BasePathToElementType
    {
    }

    /// <summary>
    /// Names one property, e.g. FieldURI="calendar:Start".
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class PathToUnindexedFieldType : BasePathToElementType
    {
        [XmlAttribute]
        public UnindexedFieldURIType FieldURI { get; set; }
    }

    /// <summary>
    /// Which item properties an answer holds: a base shape plus the additional properties.
    /// BodyType is always sent, Best (the server's default) unless set.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class ItemResponseShapeType
    {
        public DefaultShapeNamesType BaseShape { get; set; }

        public BodyTypeResponseType BodyType { get; set; }

        [XmlArrayItem("FieldURI", typeof(PathToUnindexedFieldType), IsNullable = false)]
        public BasePathToElementType[] AdditionalProperties { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class FolderResponseShapeType
    {
        public DefaultShapeNamesType BaseShape { get; set; }
    }
}
