/*
 * Identifies a model item by a GUID, and for a single recurrence occurrence also by that
 * occurrence's start as an instance ID. ToString writes either the GUID alone or the GUID, a bar
 * and the instance, and the string constructor parses that same form.
 */
using System;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.Model.Data
{
    public class UniqueModelID
    {
        public Guid ID { get; set; }

        public TZDateTime? InstanceID { get; set; }

        public UniqueModelID()
        {
            ID = Guid.NewGuid();
        }

        /// <summary>
        /// Throws ArgumentException when the text before the first bar is not a GUID; any text
        /// after a second bar is ignored.
        /// </summary>
        public UniqueModelID(string uniqueModelID)
        {
            string[] parts = uniqueModelID.Split('|');   // format Guid[|InstanceID]

            if (!Guid.TryParse(parts[0], out var id))
            {
                throw new ArgumentException("Ongeldige GUID in UniqueModelID(): " + parts[0]);
            }

            ID = id;

            if (parts.Length > 1)
            {
                InstanceID = TZDateTime.Parse(parts[1]);
            }
        }

        public UniqueModelID(UniqueModelID uniqueModelID, TZDateTime instanceID)
        {
            ID = uniqueModelID.ID;
            InstanceID = instanceID;
        }

        public bool IsRecurrenceOccurence
        {
            get { return InstanceID != null; }
        }

        /// <summary>
        /// Drops the instance ID, giving the ID of the series an occurrence belongs to.
        /// </summary>
        public UniqueModelID GetSeriesId()
        {
            return new UniqueModelID { ID = ID };
        }

        public override string ToString()
        {
            return $"{ID}" + (InstanceID != null ? $"|{InstanceID.Value.ToParsableString()}" : "");
        }
    }
}
