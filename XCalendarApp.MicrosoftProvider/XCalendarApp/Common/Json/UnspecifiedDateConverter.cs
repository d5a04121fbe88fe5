using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace XCalendarApp.Common.Json
{
    /// <summary>
    /// Custom date serialization since Newtonsoft.Json lib acts crazy when date is at 1/1 and timezone is anything different than UTC
    /// https://github.com/JamesNK/Newtonsoft.Json/issues/1335. It translates it to 12/31 23:00:00 ...
    /// </summary>
    public class UnspecifiedDateConverter : IsoDateTimeConverter
    {
        /// <summary>
        /// Writes dates as a bare "yyyy-MM-dd" with no time or zone part, so the date cannot be
        /// shifted to the day before on the way out.
        /// </summary>
        public UnspecifiedDateConverter()
        {
            // Invariant culture keeps digits and separators the same on every device locale.
            base.Culture = CultureInfo.InvariantCulture;
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A null value is passed to the base converter, which writes a JSON null.
            if (value == null)
            {
                base.WriteJson(writer, value, serializer); //will just write null
                return;
            }

            DateTime val;
            if (value is DateTime)
            {
                val = (DateTime)value;
            }

            if (value is DateTime?)
            {
                val = ((DateTime?)value).Value;
            }
            else
            {
                throw new Exception("Expected date object value.");
            }

            // Only the date part is kept; any time of day on the value is dropped.
            string text = val.ToString("yyyy'-'MM'-'dd", CultureInfo.InvariantCulture);
            writer.WriteValue(text);
        }
    }

}
