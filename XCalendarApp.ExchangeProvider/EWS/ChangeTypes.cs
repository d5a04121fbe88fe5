using System;
using System.Xml.Serialization;

namespace XCalendarApp.ExchangeProvider.EWS
{
    /// <summary>
    /// The changes to one item: Item names the item (or occurrence), Updates lists the changed
    /// properties.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class ItemChangeType
    {
        [XmlElement("ItemId", typeof(ItemIdType))]
        [XmlElement("OccurrenceItemId", typeof(OccurrenceItemIdType))]
        public BaseItemIdType Item { get; set; }

        [XmlArrayItem("SetItemField", typeof(SetItemFieldType), IsNullable = false)]
        public ItemChangeDescriptionType[] Updates { get; set; }
    }

    /// <summary>
    /// Item is the path of the changed property.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public abstract class ItemChangeDescriptionType
    {
        [XmlElement("FieldURI", typeof(PathToUnindexedFieldType))]
        public BasePathToElementType Item { get; set; }
    }

    /// <summary>
    /// Item1 is an item that holds only the new value of the property.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class SetItemFieldType : ItemChangeDescriptionType
    {
        [XmlElement("Item", typeof(ItemType))]
        [XmlElement("CalendarItem", typeof(CalendarItemType))]
        [XmlElement("Contact", typeof(ContactItemType))]
        public ItemType Item1 { get; set; }
    }

    /// <summary>
    /// The changes of a SyncFolderItems answer in server order; ItemsElementName tells for each
    /// entry whether it is a Create, Update, Delete or ReadFlagChange.
    /// </summary>
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class SyncFolderItemsChangesType
    {
        [XmlElement("Create", typeof(SyncFolderItemsCreateOrUpdateType))]
        [XmlElement("Delete", typeof(SyncFolderItemsDeleteType))]
        [XmlElement("ReadFlagChange", typeof(SyncFolderItemsReadFlagType))]
        [XmlElement("Update", typeof(SyncFolderItemsCreateOrUpdateType))]
        [XmlChoiceIdentifier("ItemsElementName")]
        public object[] Items { get; set; }

        [XmlElement("ItemsElementName")]
        [XmlIgnore]
        public ItemsChoiceType2[] ItemsElementName { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class SyncFolderItemsCreateOrUpdateType
    {
        [XmlElement("Item", typeof(ItemType))]
        [XmlElement("CalendarItem", typeof(CalendarItemType))]
        [XmlElement("Contact", typeof(ContactItemType))]
        public ItemType Item { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class SyncFolderItemsDeleteType
    {
        public ItemIdType ItemId { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class SyncFolderItemsReadFlagType
    {
    }
}
