/*
 * Keeps one calendar's state on the app side: the provider's own calendar object, a cache of its
 * appointments, and app settings such as name, display flag, category, time zone and
 * notification-subscription bookkeeping. An instance gets its identity from NewFromProvider, which
 * makes a new CalendarID, or from RestoreFromDatabase, which copies the stored fields from a
 * CalendarEntity. Until one of them runs, CalendarID is Guid.Empty, and Equals and GetHashCode
 * both rest on it. Subclasses supply the add permission, default reminder, supported appointment
 * types and the change test against an earlier provider item. Most properties are marked
 * XmlIgnore, which leaves AppointmentCache, ProviderCalendarItem and SyncState for XML
 * serialization.
 */
namespace XCalendarApp.ProviderBase
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using Model.Data;
    using SQLite.Entities;
    using XCalendarApp.Common.Timezones;
    using XCalendarApp.Common.Timezones.DateTimes;
    using XCalendarApp.Common.TimeZones;
    
    /// <summary>
    /// The constraint ties TCachedAppointment to TProviderAppointmentItem, so the appointment cache
    /// and its provider items use the same provider's types.
    /// </summary>
    public abstract class CachedCalendar<TProviderCalendarItem, TCachedAppointment, TProviderAppointmentItem> : ICalendar
        where TCachedAppointment : CachedAppointment<TProviderAppointmentItem>
    {
        /// <summary>
        /// Not created here; it stays null until a caller assigns a list.
        /// </summary>
        public List<TCachedAppointment> AppointmentCache { get; set; }
        
        public TProviderCalendarItem ProviderCalendarItem { get; set; }
        
        public abstract bool IsAddAllowed { get; }
        
        public abstract int? DefaultReminderMinutesBeforeStart { get; }
        
        public abstract AppointmentSupportedType Supported { get; }
        
        [XmlIgnore]
        public Guid CalendarID { get; protected set; }
        
        [XmlIgnore]
        public string ProviderCalendarID { get; protected set; }
        
        [XmlIgnore]
        public string Name { get; set; }
        
        [XmlIgnore]
        public string TimeZoneId { get; set; }
        
        [XmlIgnore]
        public XTimeZone TimeZone
        {
            get
            {
                // Worked out on every read: a null or empty TimeZoneId falls back to the app's
                // default zone, and any other value is looked up by id through TimeZoneHelper.
                return string.IsNullOrEmpty(this.TimeZoneId) ? Common.Timezones.DateTimes.AppTimeZone.Instance.DefaultTimeZone : TimeZoneHelper.Instance.GetTimeZone(this.TimeZoneId);
            }
        }
        
        [XmlIgnore]
        public bool Display { get; set; }
        
        [XmlIgnore]
        public int CategoryID { get; set; }
        
        [XmlIgnore]
        public UtcDateTime? LastReceiveAttempt { get; set; }
        
        [XmlIgnore]
        public UtcDateTime? NextNotificationSubscriptionDateTime { get; set; }
        
        [XmlIgnore]
        public int NotificationSubscriptionErrorCount { get; set; }
        
        [XmlIgnore]
        public bool HideOnWidget { get; set; }

        [XmlIgnore]
        public string NotificationSubscriptionProviderID { get; set; }

        public void NewFromProvider(string providerID, TProviderCalendarItem providerItem)
        {
            // A fresh Guid marks a calendar first seen from the provider; the other settings keep
            // their defaults (null, false, 0) until they are set.
            this.CalendarID = Guid.NewGuid();
            this.ProviderCalendarID = providerID;
            this.ProviderCalendarItem = providerItem;
        }

        public void RestoreFromDatabase(CalendarEntity calendarEntity, TProviderCalendarItem providerItem)
        {
            this.CalendarID = calendarEntity.CalendarID;
            this.SyncState = calendarEntity.SyncState;
            this.ProviderCalendarID = calendarEntity.ProviderCalendarID;
            this.CategoryID = calendarEntity.CategoryID;
            this.Display = calendarEntity.Display;
            this.Name = calendarEntity.Name;
            this.TimeZoneId = calendarEntity.TimeZoneID;
            this.LastReceiveAttempt = calendarEntity.LastReceiveAttempt;
            this.NextNotificationSubscriptionDateTime = calendarEntity.NextNotificationSubscriptionDateTime;
            this.NotificationSubscriptionErrorCount = calendarEntity.NotificationSubscriptionErrorCount;
            this.HideOnWidget = calendarEntity.HideOnWidget;
            this.NotificationSubscriptionProviderID = calendarEntity.NotificationSubscriptionProviderID;
            // The provider item comes from the caller, not from calendarEntity.
            this.ProviderCalendarItem = providerItem;
        }

        public abstract bool HasChanged(TProviderCalendarItem lastProviderCalendarItem);

        public string SyncState { get; set; }

        public override bool Equals(object obj)
        {
            var cachedCalendar = obj as ICalendar;
            // Matches any ICalendar with the same CalendarID, whatever its concrete type.
            return (cachedCalendar != null) && (this.CalendarID == cachedCalendar.CalendarID);
        }

        /// <summary>
        /// The hash is taken from CalendarID, so two instances that Equals calls equal hash
        /// the same; hashed collections will treat restored copies as one.
        /// </summary>
        public override int GetHashCode()
        {
            return this.CalendarID.GetHashCode();
        }
    }
}
