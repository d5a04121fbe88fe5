/*
 * Bundles one provider appointment item with its cached field changes and its occurrence lists,
 * generic over the provider's item type.
 */
using System.Collections.Generic;
using System.Xml.Serialization;


namespace XCalendarApp.ProviderBase
{
    public class AppointmentDbData<TProviderAppointmentItem>
    {
        /// <summary>
        /// XmlSerializer writes this element in the namespace given here, not the default.
        /// </summary>
        [XmlElement(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types")]
        public TProviderAppointmentItem ProviderItem { get; set; }


        public CachedAppointmentFields AddedOrUpdatedFieldValues { get; set; }
                public List<CachedAppointmentOccurrenceFields> ToBeModifiedOrDeletedOccurences {get;set;}
         public List<TProviderAppointmentItem> ModifiedOrDeletedOccurences { get; set; }
        public List<TProviderAppointmentItem> Occurences {get;set;}

    }
}
