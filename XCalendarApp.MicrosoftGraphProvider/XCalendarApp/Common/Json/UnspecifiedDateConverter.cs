/*
 * A JSON converter that writes dates as date-only invariant text, so a value at 14:30 is written
 * without its time of day. Reading stays with IsoDateTimeConverter under the invariant culture set
 * in the constructor.
 */
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.Diagnostics;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Globalization;
using System.Xml.Serialization;

namespace XCalendarApp.Common.Json
{
    public class UnspecifiedDateConverter : IsoDateTimeConverter
    {
        public UnspecifiedDateConverter()
        {
            Culture = CultureInfo.InvariantCulture;
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                // Null goes through the base converter unchanged.
                base.WriteJson(writer, value, serializer);
                return;
            }

            DateTime dt;
            if (value is DateTime)
            {
                dt = (DateTime)value;
            }

            // A boxed DateTime also matches DateTime?, so both date forms reach the format. Any
            // non-date value throws.
            if (value is DateTime?)
            {
                dt = ((DateTime?)value).Value;
            }
            else
            {
                throw new Exception("Expected date object value.");
            }

            string text = dt.ToString("yyyy'-'MM'-'dd", CultureInfo.InvariantCulture);
            writer.WriteValue(text);
        }
    }
}
