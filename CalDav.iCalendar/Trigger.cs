using System;
using System.Xml;
using System.Xml.Serialization;

namespace CalDav.iCalendar
{
    /// <summary>
    /// TRIGGER of an alarm: either Duration, an offset from the event start where a negative value
    /// fires before the start, or DateTime, an absolute time. The other one is null.
    /// </summary>
    public class Trigger
    {
        [XmlIgnore]
        public TimeSpan? Duration { get; set; }

        /// <summary>
        /// Stored form of Duration, since XmlSerializer cannot write a TimeSpan: the xs:duration
        /// text, e.g. "-PT15M".
        /// </summary>
        [XmlElement("Duration")]
        public string DurationXml
        {
            get { return Duration.HasValue ? XmlConvert.ToString(Duration.Value) : null; }
            set { Duration = value == null ? (TimeSpan?)null : XmlConvert.ToTimeSpan(value); }
        }

        public CalendarDateTime DateTime { get; set; }
    }
}
