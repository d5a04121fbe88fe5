/*
 * Describes a gadget attached to an event; width and height are plain ints, so they read 0 when
 * absent.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace XCalendarApp.GoogleProvider.ProviderTypes {
  public class EventGadget {
    public string? type {
      get; set;
    }

    public string? title {
      get; set;
    }

    public string? link {
      get; set;
    }

    public string? iconLink {
      get; set;
    }

    public int width {
      get; set;
    }

    public int height {
      get; set;
    }

    public string? display {
      get; set;
    }

    /// <summary>
    /// Excluded from JSON and XML serialization, so gadget preferences are never read, sent or
    /// cached.
    /// </summary>
    [XmlIgnore]
    [JsonIgnore]
    public Dictionary<string, string>? preferences {
      get; set;
    }
  }
}
