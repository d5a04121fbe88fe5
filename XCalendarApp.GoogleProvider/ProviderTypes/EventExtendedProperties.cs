using System.Collections.Generic;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace XCalendarApp.GoogleProvider.ProviderTypes {
  /// <summary>
  /// Key-value data stored with an event that Calendar does not interpret.
  /// </summary>
  public class EventExtendedProperties {
    //Google API Refernce: 
    //https://developers.google.com/resources/api-libraries/documentation/calendar/v3/java/latest/com/google/api/services/calendar/model/Event.ExtendedProperties.html
    //      "A map from arbitrary string keys to string values that are stored with the event, 
    //       but cannot be used in any way by Calendar. Extended properties are searchable, 
    //       but only for exact matches of both key and value. The total length of all extended 
    //       properties is limited. If the provider extends this limit an error is returned 
    //      (please see official api documentation), Google: and the event is not updated."
    //http://stackoverflow.com/questions/10364090/google-calendar-api-v3-extended-properties-and-etags
    [JsonProperty("private")]
    public Dictionary<string, string>? Private;

    /// <summary>
    /// Shared properties can be seen by other attendees' copies.
    /// </summary>
    public Dictionary<string, string>? shared;
  }//end class EventExtendedProperties
}
