/*
 * A contact that can serve as a birthday source. It exposes identity, display name, email, web and
 * browser links, a thumbnail, and a birth month and day with an optional year. ExpandBirthdays
 * turns it into Birthday items over a UTC range for an account type, and IsInDateRange tests that
 * same kind of range.
 */
using System;
using System.Collections.Generic;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Settings;
using PrideTia.Apps.Model.Domain.Accounts;

namespace XCalendarApp.Model.Data
{
    public interface IContact
    {
        UniqueModelID UniqueModelID { get; }

        Guid AccountID { get; }

        string DisplayName { get; }

        bool HasBirthDate { get; }

        int BirthDateMonth { get; }

        int BirthDateDay { get; }

        int? BirthDateYear { get; }

        string EmailAddress { get; }

        string PersonalWebsiteUrl { get; }

        string OpenInBrowserUrl { get; }

        byte[] ThumbnailPhoto { get; }

        List<Birthday> ExpandBirthdays(UtcDateTime startDate, UtcDateTime endDate, int? reminderMinutesBeforeStart, AccountType accountType);

        bool IsInDateRange(UtcDateTime startDate, UtcDateTime endDate, AccountType accountType);
    }
}
