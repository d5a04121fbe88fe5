/*
 * XmlSerializer shapes for ResolveNames results: each Resolution element, with no wrapper, becomes
 * one array entry holding the matched mailbox.
 */
using System;
using System.Xml.Serialization;

namespace XCalendarApp.ExchangeProvider.EWS
{
    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class ArrayOfResolutionType
    {
        [XmlElement("Resolution")]
        public ResolutionType[] Resolution { get; set; }
    }

    [Serializable]
    [XmlType(Namespace = EwsNamespaces.Types)]
    public class ResolutionType
    {
        public EmailAddressType Mailbox { get; set; }
    }
}
