/*
 * Caches a provider calendar item of type T together with its field values and pending local
 * changes, and serves it through IAppointment. Every field read goes through CurrentFieldValues:
 * while an add or update is pending it returns the user's values, otherwise it returns values
 * mapped lazily from the provider item. An item is built by NewFromProvider, NewFromUser or
 * RestoreFromDatabase, and is then changed through Update, UpdateOccurence and DeleteOccurence,
 * which record pending work in SyncOperation and ToBeModifiedOrDeletedOccurences. For a given
 * range, a recurring series is expanded by its pattern, and then provider exceptions followed by
 * pending local exceptions replace or remove occurrences. A cached series end date feeds
 * IsInDateRange and IsHistoric.
 */
using Newtonsoft.Json;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Common.Diagnostics;
using XCalendarApp.Common.DateTimes;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Recurrences;
using XCalendarApp.SQLite.Entities;
using PrideTia.Apps.Model.Domain.Sync;

namespace XCalendarApp.ProviderBase
{
    /// <summary>
    /// Subclasses supply the mapping from T to field values, the read-only and enabled flags, and
    /// optionally the provider's own modified and deleted occurrences.
    /// </summary>
    public abstract class CachedAppointment<T> : IAppointment
    {
        /// <summary>
        /// Filled only by SetRecurrenceEndDate, so it is null until the provider fields have been
        /// mapped, the fields have been set by the user or an occurrence has been updated.
        /// </summary>
        protected TZDateTime? recurrenceEndDate;

        #region Properties

        public UniqueModelID UniqueModelID { get; set; }
        /// <summary>
        /// Selects which field set CurrentFieldValues returns: ToBeAdded and ToBeUpdated read the
        /// user's values, and every other value reads the mapped provider item.
        /// </summary>
        public 
         SyncOperation SyncOperation { get; set; }
        public AppointmentSyncStatus SyncStatus { get; set; }
        public string SyncStatusMessage { get; set; }

        public List<T> Occurences { get; set; }
        public List<T> ModifiedOrDeletedOccurences { get; set; }

        #region Provider Item
        protected T mProviderItem;
        [System.Xml.Serialization.XmlElement(Namespace = "http://schemas.microsoft.com/exchange/services/2006/types")]
        public virtual T ProviderItem
        {
            // The first assignment only stores the item and leaves mapping to the first
            // CurrentFieldValues read. A later replacement remaps at once, so the cached fields
            // and the series end date follow the new item.
            set
            {
                if (mProviderItem == null)
                {
                    mProviderItem = value;
                    return;
                }
                    
                mProviderItem = value;
                mProviderFieldValues = MapToAppointmentFieldValues(mProviderItem);
                SetRecurrenceEndDate();
            }

            get
            {
                return mProviderItem;
            }
        }
        #endregion

        [Newtonsoft.Json.JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public ICalendar Calendar { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public Guid AccountID { get; protected set; }
        /// <summary>
        /// Falls back to the calendar's category when the appointment carries none, so Calendar
        /// must be set before this is read if AppointmentCategoryID is null.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public int CategoryID => AppointmentCategoryID ?? Calendar.CategoryID;

        public abstract string ReadOnlyReason { get; }
        public abstract AppointmentSupportedType Enabled { get; }
        protected abstract AppointmentSupportedType OccurrenceEnabled { get; }

        protected CachedAppointmentFields CurrentFieldValues
        {   
            get
            {
                if(SyncOperation == SyncOperation.ToBeAdded || SyncOperation == SyncOperation.ToBeUpdated)
                {
                    return mAddedOrUpdatedFieldValues;
                }

                // Mapping runs once and is cached. mProviderFieldValues is assigned before
                // SetRecurrenceEndDate because that method reads fields back through this property
                // and would otherwise re-enter this branch.
                if (mProviderFieldValues == null)
                {
                    mProviderFieldValues = MapToAppointmentFieldValues(mProviderItem);
                    SetRecurrenceEndDate();
                }

                return mProviderFieldValues;
            }
        }

        /// <summary>
        /// True for both a series and a single occurrence, since any type other than None counts.
        /// </summary>
        public bool IsRecurrence => CurrentFieldValues.RecurrenceType != RecurrenceType.None;
        #endregion

        protected abstract CachedAppointmentFields MapToAppointmentFieldValues(T value);
        
        /// <summary>
        /// Runs two passes over the pattern's occurrences. The first applies the provider's
        /// modified and deleted occurrences, and the second applies pending local ones, so a local
        /// edit or delete of the same original start wins over the provider's version.
        /// </summary>
        public virtual List<IAppointment> ExpandReccurence(UtcDateTime rangeStartDate, UtcDateTime rangeEndDate)
        {
            var occurrences = ExpandAllOccurrences(rangeStartDate, rangeEndDate);
            var modifiedOccurrences = GetModifiedOccurences();
            var deletedOccurrences = GetDeletedOccurences();
            var allModifiedOccurrences = ModifyOrDeleteOccurences(occurrences, modifiedOccurrences, deletedOccurrences, rangeStartDate, rangeEndDate);

            var toBeModifiedOccurrences = GetToBeModifiedOccurences();
            var toBeDeletedOccurrences = GetToBeDeletedOccurences();
            allModifiedOccurrences = ModifyOrDeleteOccurences(allModifiedOccurrences, toBeModifiedOccurrences, toBeDeletedOccurrences, rangeStartDate, rangeEndDate);
            return allModifiedOccurrences.Cast<IAppointment>().ToList();
        }

        /// <summary>
        /// Looks up the occurrence by its original start. A pending local edit is preferred, then a
        /// provider edit, then whatever expansion yields in a one-second window at that start.
        /// SingleOrDefault throws if two entries share the start, and the pending list holds one
        /// per start.
        /// </summary>
        public virtual IAppointment GetOccurrence(TZDateTime originalStartDateTime)
        {
            IAppointment result = GetToBeModifiedOccurences().SingleOrDefault(tbm => tbm.OriginalStartDateTime == originalStartDateTime);

            if(result == null)
            {
                result = GetModifiedOccurences().SingleOrDefault(mo => mo.OriginalStartDateTime == originalStartDateTime);
                if(result == null)
                {
                    result = ExpandReccurence(originalStartDateTime.ToUtcDateTime(), originalStartDateTime.ToUtcDateTime().AddSeconds(1)).FirstOrDefault();
                }
            }
            return result;
        }

        /// <summary>
        /// Keys occurrences by original start: a deleted key drops the occurrence, a modified key
        /// swaps in the modified version, and any other occurrence passes through unchanged.
        /// </summary>
        private List<IAppointmentOccurence> ModifyOrDeleteOccurences(List<IAppointmentOccurence> occurrences, List<IAppointmentOccurence> modifiedOccurrences, List<TZDateTime> deletedOccurrences, UtcDateTime rangeStartDate, UtcDateTime rangeEndDate)
        {
            List<IAppointmentOccurence> result = new List<IAppointmentOccurence>();
            foreach (var occurence in occurrences)
            {
                if (!deletedOccurrences.Contains(occurence.OriginalStartDateTime))
                {
                    var modifiedOccurrence = modifiedOccurrences.Where(m => m.OriginalStartDateTime == occurence.OriginalStartDateTime).FirstOrDefault();
                    if (modifiedOccurrence != null)
                    {
                        // The replacement is kept only if its new times are in range, so an
                        // occurrence moved out of the range is dropped even though its original
                        // slot lies inside it.
                        if(DateTimeRange.IsInRange(modifiedOccurrence.StartDateTime, modifiedOccurrence.EndDateTime, rangeStartDate, rangeEndDate))
                        {
                            result.Add(modifiedOccurrence);
                        }
                    }
                    else
                    {
                        result.Add(occurence);
                    }
                }
            }

            // This picks up modified occurrences whose original slot lies outside the range but
            // which were moved into it, unless the loop above already put them in place of an
            // earlier moved version. The series duration estimates the original slot's end, for
            // example a 1-hour series with original start 09:00 gives the slot 09:00 to 10:00.
            foreach (var modifiedOccurence in modifiedOccurrences)
            {
                var diff = this.EndDateTime - this.StartDateTime;
                if (DateTimeRange.IsInRange(modifiedOccurence.OriginalStartDateTime, modifiedOccurence.OriginalStartDateTime.Add(diff), rangeStartDate, rangeEndDate) == false
                    && !result.Contains(modifiedOccurence))
                {
                    // The moved occurrence is judged by its new times, the same test the first
                    // loop uses.
                    if (DateTimeRange.IsInRange(modifiedOccurence.StartDateTime, modifiedOccurence.EndDateTime, rangeStartDate, rangeEndDate))
                    {
                        result.Add(modifiedOccurence);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Builds one AppointmentOccurence for each start and end pair the pattern yields in the
        /// range, each carrying OccurrenceEnabled. It reads RecurrenceInfo.Pattern directly, so it
        /// applies to recurring items.
        /// </summary>
        protected virtual List<IAppointmentOccurence> ExpandAllOccurrences(UtcDateTime rangeStartDate, UtcDateTime rangeEndDate)
        {
            List<IAppointmentOccurence> result = new List<IAppointmentOccurence>();
            var dates = this.RecurrenceInfo.Pattern.ExpandRecurrenceStartDates(this.StartDateTime, this.EndDateTime, rangeStartDate, rangeEndDate);
            foreach (var item in dates)
            {
                result.Add(new AppointmentOccurence(this, item.Start, item.End, OccurrenceEnabled));
            }
            return result;
        }
        

        /// <summary>
        /// Provider-side edited occurrences of the series. The list is empty here, and providers
        /// that report such exceptions override it.
        /// </summary>
        protected virtual List<IAppointmentOccurence> GetModifiedOccurences()
        {
            return new List<IAppointmentOccurence>();
        }
        /// <summary>
        /// Original starts of the occurrences the provider reports as deleted. The list is empty by
        /// default.
        /// </summary>
        protected virtual List<TZDateTime> GetDeletedOccurences()
        {
            return new List<TZDateTime>();
        }

        /// <summary>
        /// Wraps each pending ToBeUpdated entry as an occurrence of this series. Returns an empty
        /// list when nothing is pending.
        /// </summary>
        private List<IAppointmentOccurence> GetToBeModifiedOccurences()
        {
            var result = new List<IAppointmentOccurence>();
            if (ToBeModifiedOrDeletedOccurences != null)
            {
                              result = ToBeModifiedOrDeletedOccurences
                    .Where(tbm => tbm.SyncOperation == SyncOperation.ToBeUpdated)
                    .Select(tbm => new CachedModifiedAppointmentOccurrence(this, tbm, OccurrenceEnabled) as IAppointmentOccurence).ToList();
            }
            return result;
        }
        /// <summary>
        /// Returns the original starts of pending ToBeDeleted entries, which
        /// ModifyOrDeleteOccurences uses as keys to drop occurrences.
        /// </summary>
        private List<TZDateTime> GetToBeDeletedOccurences()
        {
            var result = new List<TZDateTime>();
            if (ToBeModifiedOrDeletedOccurences != null)
            {
                result = ToBeModifiedOrDeletedOccurences
                    .Where(tbd => tbd.SyncOperation == SyncOperation.ToBeDeleted)
                    .Select(tbd => tbd.OriginalStartDateTime).ToList();
            }
            return result;
        }
        public virtual string GetRecurrenceDebugData()
        {
            return "GetRecurrenceDebugData() Not Implemented";
        }

        /// <summary>
        /// For a series, the span runs from its first start to the cached series end. When that end
        /// is null, the span runs to TZDateTime.MaxValue, so an open-ended series, or one whose end
        /// is not computed, overlaps every range after its start.
        /// </summary>
        public bool IsInDateRange(UtcDateTime rangeStartDate, UtcDateTime rangeEndDate)
        {
            TZDateTime startDate = this.StartDateTime;
            TZDateTime endDate = this.EndDateTime;

            if(this.RecurrenceType == RecurrenceType.Series)
            {
                endDate = this.RecurrenceEndDate ?? TZDateTime.MaxValue;
            }
            return DateTimeRange.IsInRange(startDate, endDate, rangeStartDate, rangeEndDate);
        }
        /// <summary>
        /// Returns true only when the end lies more than MaxHistoryDataInMonths before now. For
        /// example, with 12 months an end 13 months ago is historic and one 11 months ago is not. A
        /// null end is never historic.
        /// </summary>
        public static bool IsHistoric(ApplicationSettings applicationSettings, UtcDateTime? endDateTime)
        {
            if (endDateTime != null)
            {
                if (endDateTime.Value < UtcDateTime.Now.AddMonths(applicationSettings.MaxHistoryDataInMonths * -1))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Single items and occurrences use their own end, while a series uses its cached end, so a
        /// series with a null end is never historic. Any other RecurrenceType throws.
        /// </summary>
        public bool IsHistoric(ApplicationSettings applicationSettings)
        {
            TZDateTime? endDateTime = null;            
            switch (RecurrenceType)
            {
                case RecurrenceType.None:
                    endDateTime = EndDateTime;
                    break;
                case RecurrenceType.Occurence:
                    endDateTime = EndDateTime;
                    break;
                case RecurrenceType.Series:
                    endDateTime = RecurrenceEndDate;                    
                    break;
                default:
                    throw ExceptionCreator.CreateNotImplementedException(nameof(IsHistoric));
            }
            return IsHistoric(applicationSettings, endDateTime?.ToUtcDateTime());
        }

        /// <summary>
        /// Throws unless a provider overrides it.
        /// </summary>
        public virtual T CreateNewProviderItem()
        {
            throw ExceptionCreator.CreateNotImplementedException(nameof(CreateNewProviderItem));
        }

        public virtual void UpdatedProviderItemWithChanges()
        {
            throw ExceptionCreator.CreateNotImplementedException(nameof(UpdatedProviderItemWithChanges));
        }

        #region IAppointment
        public virtual CalendarItemType CalendarItemType => CalendarItemType.Appointment;
        public string Subject => CurrentFieldValues.Subject;
        public string Location => CurrentFieldValues.Location;
        public TZDateTime StartDateTime => this.CurrentFieldValues.StartDateTime;
        public TZDateTime EndDateTime => this.CurrentFieldValues.EndDateTime;
        public AppDateTime AppStartDateTime => StartDateTime.ToAppDateTime();
        public AppDateTime AppEndDateTime => EndDateTime.ToAppDateTime();
        public bool IsAllDay => this.CurrentFieldValues.IsAllDay;
        public string Description => CurrentFieldValues.Description;
        public int? ReminderMinutesBeforeStart => CurrentFieldValues.ReminderMinutesBeforeStart;
        public bool IsMeeting => CurrentFieldValues.IsMeeting;
        public string MeetingUrl => CurrentFieldValues.MeetingUrl;
        public bool IsUserOrganizer => CurrentFieldValues.IsUserOrganizer;
        public MeetingPerson Organizer => CurrentFieldValues.Organizer;

        [System.Xml.Serialization.XmlIgnore]
        public List<MeetingPerson> Invitees => CurrentFieldValues.Invitees;
        public RsvpType RsvpStatus => CurrentFieldValues.RsvpStatus;
        public string Url => CurrentFieldValues.Url;

        public RecurrenceType RecurrenceType => CurrentFieldValues.RecurrenceType;
        public UniqueModelID RecurrenceSeriesId => null; //This is always null for this version since we do not need this
        public RecurrenceInfo RecurrenceInfo => CurrentFieldValues.RecurrenceInfo;
        public TZDateTime? RecurrenceEndDate => recurrenceEndDate;

        public int? AppointmentCategoryID => CurrentFieldValues.AppointmentCategoryID;
        #endregion

        #region Naming Convention - These are for providers to fill in
        /// <summary>
        /// Pending user values, read by CurrentFieldValues while SyncOperation is ToBeAdded or
        /// ToBeUpdated.
        /// </summary>
        public CachedAppointmentFields mAddedOrUpdatedFieldValues { get; set; }
        /// <summary>
        /// Mapped lazily from ProviderItem and reused until the provider item is replaced.
        /// </summary>
        protected CachedAppointmentFields mProviderFieldValues { get; set; }

        #endregion

        #region From DB Definition
        /// <summary>
        /// Wraps an item received from the provider with a new ID and no pending work. ProviderItem
        /// is set on a fresh instance, so its fields are mapped on first read rather than here.
        /// </summary>
        public void NewFromProvider(T providerAppointmentItem, Guid accountID, ICalendar calendar)
        {
            this.UniqueModelID = new UniqueModelID();
            this.AccountID = accountID;
            this.Calendar = calendar;
            this.ProviderItem = providerAppointmentItem;
            this.SyncOperation = SyncOperation.None;
            this.SyncStatus = AppointmentSyncStatus.None;
            this.SyncStatusMessage = null;
        }

        public void NewFromUser(IAppointmentFields newAppointmentFields, Guid accountID, ICalendar calendar)
        {
            this.UniqueModelID = new UniqueModelID();
            this.AccountID = accountID;
            this.Calendar = calendar;
            this.mAddedOrUpdatedFieldValues = new CachedAppointmentFields(newAppointmentFields);
            // Must be set before SetRecurrenceEndDate so the end date is computed from the user's
            // values and not from the absent provider item.
            this.SyncOperation = SyncOperation.ToBeAdded;
            this.SyncStatus = AppointmentSyncStatus.None;
            this.SyncStatusMessage = null;
            SetRecurrenceEndDate();
        }

        /// <summary>
        /// Rebuilds the item from stored state, keeping the stored ID and sync state. No series end
        /// date is computed here.
        /// </summary>
        public void RestoreFromDatabase(AppointmentItemEntity appointmentEntity, T providerItem, CachedAppointmentFields addedOrUpdatedFieldValues,  
            List<CachedAppointmentOccurrenceFields> toBeModifiedOrDeletedOccurences, List<T> modifiedOrDeletedOccurences, List<T> occurences,
            Guid accountID, ICalendar calendar)
        {
            this.AccountID = accountID;
            this.Calendar = calendar;
            this.UniqueModelID = new UniqueModelID()
            {
                ID = appointmentEntity.AppointmentItemID,
            };
            // When null, the provider item stays unset and only the stored user values can serve
            // reads.
            if(providerItem != null)
            {
                this.ProviderItem = providerItem;
            }
            this.mAddedOrUpdatedFieldValues = addedOrUpdatedFieldValues;
            this.ToBeModifiedOrDeletedOccurences = toBeModifiedOrDeletedOccurences;
            this.ModifiedOrDeletedOccurences = modifiedOrDeletedOccurences;
            this.Occurences = occurences;
            this.SyncOperation = appointmentEntity.SyncOperation;
            this.SyncStatus = appointmentEntity.SyncStatus;
            this.SyncStatusMessage = appointmentEntity.SyncStatusMessage;
        }

        /// <summary>
        /// An item still waiting to be added stays ToBeAdded rather than becoming an update. Either
        /// way, CurrentFieldValues now returns the new values.
        /// </summary>
        public void Update(IAppointmentFields updatedAppointmentFields)
        {
            mAddedOrUpdatedFieldValues = new CachedAppointmentFields(updatedAppointmentFields);
            if (this.SyncOperation != SyncOperation.ToBeAdded)
            {
                this.SyncOperation = SyncOperation.ToBeUpdated;
            }
            // The new pattern or times give a new series end.
            SetRecurrenceEndDate();
        }

        #endregion

        #region Occurrences

        //Will only exist if there are any modified occurrences from expanding the recurrence.
        //These occurrences include a modfied entry which should go back to the application layer.
        //They will not have an unique ID for each occurrence.
        public List<CachedAppointmentOccurrenceFields> ToBeModifiedOrDeletedOccurences { get; set; }
        
        /// <summary>
        /// Updates the occurrence. Will set the SyncStatus to Update.
        /// </summary>
        /// <param name="originalStartDateTime">The original start date time for this occurrence</param>
        /// <param name="updateFields">The field values to set</param>
        public void UpdateOccurence(TZDateTime originalStartDateTime, IAppointmentFields updateFields)
        {
            this.UpdateOrDeleteOccurence(originalStartDateTime, updateFields, SyncOperation.ToBeUpdated);
            // An occurrence moved beyond the pattern's last occurrence extends the cached series
            // end.
            SetRecurrenceEndDate();
        }
        /// <summary>
        /// Deletes the occurrence by setting the SyncStatus to Deleted
        /// </summary>
        /// <param name="originalStartDateTime">The original start datetime</param>
        public void DeleteOccurence(TZDateTime originalStartDateTime)
        {
            // The series end is not recomputed after a delete.
            this.UpdateOrDeleteOccurence(originalStartDateTime, null, SyncOperation.ToBeDeleted);
        }
        /// <summary>
        /// Keeps at most one pending entry per original start: a later call replaces the earlier
        /// one, so updating and then deleting the same occurrence leaves only the delete.
        /// </summary>
        private void UpdateOrDeleteOccurence(TZDateTime originalStartDateTime, IAppointmentFields updateFields, 
                    SyncOperation syncOperation)
        {
            if (ToBeModifiedOrDeletedOccurences == null)
            {
                ToBeModifiedOrDeletedOccurences = new List<CachedAppointmentOccurrenceFields>();
            }
            var toBeModified = new CachedAppointmentOccurrenceFields(originalStartDateTime, syncOperation, updateFields);
            var existingItem = this.ToBeModifiedOrDeletedOccurences.Where(o => o.OriginalStartDateTime == originalStartDateTime).FirstOrDefault();
            if (existingItem != null)
            {
                this.ToBeModifiedOrDeletedOccurences.Remove(existingItem);
            }
            this.ToBeModifiedOrDeletedOccurences.Add(toBeModified);
        }
        #endregion


        #region Helper methods

        /// <summary>
        /// Takes the pattern's end from the series start and duration, then widens it to the latest
        /// end of any provider or pending modified occurrence. For example, a series ending Friday
        /// 10:00 with one occurrence moved to Saturday 11:00 ends Saturday 11:00. The end stays
        /// null for non-recurring items, missing patterns or a pattern that returns no end.
        /// </summary>
        protected virtual void SetRecurrenceEndDate()
        {
            TZDateTime? result = null;
            if (this.IsRecurrence && this.RecurrenceInfo != null && this.RecurrenceInfo.Pattern != null)
            {
                result = this.RecurrenceInfo.Pattern.GetRecurrenceEndDate(this.StartDateTime, this.EndDateTime - this.StartDateTime);
                if (result.HasValue)
                {
                    // Max over an empty sequence of nullable values yields null, so with no
                    // modified occurrences the pattern's end is kept.
                    var modifedEnd = GetModifiedOccurences().Max(a => (TZDateTime?)a.EndDateTime);
                    if (modifedEnd.HasValue)
                    {
                        if (modifedEnd.Value > result.Value)
                        {
                            result = modifedEnd;
                        }
                    }
                    modifedEnd = GetToBeModifiedOccurences().Max(a => (TZDateTime?)a.EndDateTime);
                    if (modifedEnd.HasValue)
                    {
                        if (modifedEnd.Value > result.Value)
                        {
                            result = modifedEnd;
                        }
                    }
                }
            }
            this.recurrenceEndDate = result;
        }
        #endregion
    }

}
