/*
 * Wraps one provider contact and turns its birth date into calendar birthdays. ExpandBirthdays and
 * IsInDateRange take the same steps: they reject a missing or out-of-range date, stop early when a
 * known birth year lies after the range, then walk each year from the start year to the end year
 * and test a one-day birthday for overlap. ExpandBirthdays collects every match, with the age when
 * the year is known, while IsInDateRange stops at the first. Subclasses supply the birth date
 * parts and contact details.
 */
namespace XCalendarApp.ProviderBase
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using Common.DateTimes;
    using Common.ExceptionHandling;
    using Common.Timezones;
    using XCalendarApp.Common.Timezones.DateTimes;
    using Model.Data;
    using Newtonsoft.Json;
    using Model.Settings;
    using SQLite.Entities;
    using PrideTia.Apps.Model.Domain.Accounts;

    public abstract class CachedContact<T> : IContact
    {
        /// <summary>
        /// Gives a contact first seen from the provider a new UniqueModelID and ties it to the
        /// given account.
        /// </summary>
        public void NewFromProvider(T providerContactItem, Guid accountID)
        {
            UniqueModelID = new UniqueModelID();
            ProviderItem = providerContactItem;
            AccountID = accountID;
        }

        public void NewFromDatabase(ContactItemEntity contactEntity, T providerItem)
        {
            UniqueModelID = new UniqueModelID { ID = contactEntity.ContactItemID };
            AccountID = contactEntity.AccountID;
            // A null providerItem leaves any existing ProviderItem in place rather than clearing
            // it.
            if (providerItem != null)
            {
                ProviderItem = providerItem;
            }
        }

        [XmlIgnore]
        [JsonIgnore]
        public Guid AccountID { get; private set; }

        public UniqueModelID UniqueModelID { get; set; }

        public abstract bool HasBirthDate { get; }

        public T ProviderItem { get; set; }

        /// <summary>
        /// Returns an empty list, never null, when nothing falls in range.
        /// </summary>
        public List<Birthday> ExpandBirthdays(UtcDateTime startDate, UtcDateTime endDate, int? reminderMinutesBeforeStart, AccountType accountType)
        {
            if (!HasBirthDate || !IsLegalDate())
            {
                return new List<Birthday>();
            }

            // A year of null or 0 both mean the birth year is unknown, so the after-range check
            // and the age are skipped.
            if (BirthDateYear != null && BirthDateYear != 0)
            {
                try
                {
                    var date = DateTimeParser.Create(BirthDateYear.Value, BirthDateMonth, BirthDateDay).ToUtcDateTime();
                    if (date > endDate)
                    {
                        return new List<Birthday>();
                    }
                }
                catch (DateTimeParser.ParseDateTimeException dtpe)
                {
                    // A failed parse is only reported; expansion goes on with the yearly loop.
                    GlobalExceptionHandler.HandleUnexpectedError(new Exception("ExpandBirthDays: Error in creating birthday datetime from " + accountType + " account", dtpe), "ExpandBirthdays", Statistics.SourceFileName(), Statistics.LineNumber());
                }
            }

            var result = new List<Birthday>();

            var year = startDate.Year;
            // A do-while, so the start year is always tried once. For a range from late December
            // to early January, a 1 January birthday in the start year ends before the range and
            // is skipped, and the next year's one is added.
            do
            {
                var month = BirthDateMonth;
                var day = BirthDateDay;

                // In a non-leap year a 29 February birthday is shown on 28 February.
                if ((day == 29) && (month == 2) && (!DateTime.IsLeapYear(year)))
                {
                    day--;
                }

                var birthDate = TZDateTime.MinValue;
                try
                {
                    birthDate = DateTimeParser.Create(year, month, day);
                }
                catch (DateTimeParser.ParseDateTimeException dtpe)
                {
                    GlobalExceptionHandler.HandleUnexpectedError(new Exception("ExpandBirthDays: Error in creating datetime from " + accountType + " account", dtpe), "ExpandBirthdays", Statistics.SourceFileName(), Statistics.LineNumber());
                    // The year must be advanced here because continue jumps to the while test and
                    // bypasses the year++ at the loop end; without it the same year would fail
                    // forever.
                    ++year;
                    continue;
                }

                var nextDay = birthDate.AddDays(1);
                // The birthday spans from birthDate up to one day later. It counts when it starts
                // before endDate and ends after startDate, so a day that only touches a range
                // boundary is left out.
                if ((birthDate.ToUtcDateTime() < endDate) && (nextDay.ToUtcDateTime() > startDate))
                {
                    // Each year's birthday gets its own UniqueModelID, built from the contact's id
                    // and that year's date.
                    var birthday = new Birthday
                    {
                        UniqueModelID = new UniqueModelID(UniqueModelID, birthDate),
                        Subject = this.DisplayName,
                        StartDateTime = birthDate,
                        EndDateTime = nextDay,
                        Contact = this,
                        ReminderMinutesBeforeStart = reminderMinutesBeforeStart
                    };
                    result.Add(birthday);

                    if ((BirthDateYear != null) && (BirthDateYear != 0))
                    {
                        // Age reached on that birthday: birth year 1990 and expansion year 2024
                        // give newAge 34 and a subject such as "Name (34)".
                        var newAge = birthDate.Year - BirthDateYear;
                        birthday.Subject += string.Format(" ({0})", newAge);
                        birthday.NewAge = newAge;
                    }
                }

                year++;
            }
            while (year <= endDate.Year);

            return result;
        }

        /// <summary>
        /// Same checks and year walk as ExpandBirthdays, but it returns true at the first
        /// overlapping birthday and builds nothing.
        /// </summary>
        public bool IsInDateRange(UtcDateTime startDate, UtcDateTime endDate, AccountType accountType)
        {
            if (!HasBirthDate || !IsLegalDate())
            {
                return false;
            }

            if (BirthDateYear != null && BirthDateYear != 0)
            {
                try
                {
                    var date = DateTimeParser.Create(BirthDateYear.Value, BirthDateMonth, BirthDateDay).ToUtcDateTime();
                    if (date > endDate)
                    {
                        return false;
                    }
                }
                catch (DateTimeParser.ParseDateTimeException dtpe)
                {
                    GlobalExceptionHandler.HandleUnexpectedError(new Exception("Error in creating birthday datetime from " + accountType + " account", dtpe), "IsInDateRange", Statistics.SourceFileName(), Statistics.LineNumber());
                }
            }

            var year = startDate.Year;
            do
            {
                var month = BirthDateMonth;
                var day = BirthDateDay;

                if ((day == 29) && (month == 2) && (!DateTime.IsLeapYear(year)))
                {
                    day--;
                }

                var birthDate = TZDateTime.MinValue;
                try
                {
                    birthDate = DateTimeParser.Create(year, month, day);
                }
                catch (DateTimeParser.ParseDateTimeException dtpe)
                {
                    GlobalExceptionHandler.HandleUnexpectedError(new Exception("Error in creating datetime from " + accountType + " account", dtpe), "IsInDateRange", Statistics.SourceFileName(), Statistics.LineNumber());
                    // As in ExpandBirthdays, the year is advanced before continue so the loop
                    // still moves on.
                    ++year;
                    continue;
                }

                var nextDay = birthDate.AddDays(1);
                if ((birthDate.ToUtcDateTime() < endDate) && (nextDay.ToUtcDateTime() > startDate))
                {
                    return true;
                }

                year++;
            }
            while (year <= endDate.Year);

            return false;
        }

        /// <summary>
        /// Day and month must be at least 1. With a known year, the year must lie from 1850 to
        /// 2100, and 29 February needs a leap year; with no known year, 29 February passes and the
        /// callers map it for each year.
        /// </summary>
        private bool IsLegalDate()
        {
            if (BirthDateDay < 1 || BirthDateMonth < 1)
            {
                return false;
            }

            if (BirthDateYear != null && BirthDateYear != 0)
            {
                var bdYear = BirthDateYear.Value;
                if (bdYear < 1850 || bdYear > 2100)
                {
                    return false;
                }

                // check that DateTime will accept it
                if (BirthDateMonth == 2 && BirthDateDay == 29)
                {
                    if (!DateTime.IsLeapYear(bdYear))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        public abstract string DisplayName { get; }

        public abstract int BirthDateMonth { get; }

        public abstract int BirthDateDay { get; }

        public abstract int? BirthDateYear { get; }

        public abstract string EmailAddress { get; }

        public abstract string PersonalWebsiteUrl { get; }

        public abstract string OpenInBrowserUrl { get; }

        public abstract byte[] ThumbnailPhoto { get; }
    }
}
