/*
 * Carries one account's stored settings and sync bookkeeping as plain settable properties. Each
 * nullable UtcDateTime property is a view over the long tick field declared after it, so only the
 * tick fields hold data; reading converts the ticks and writing overwrites them.
 */
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.ProviderBase.Data
{
    public class AccountData
    {
        public bool IsNew { get; set; }
        public Guid AccountID { get; set; }
        public AccountType AccountType { get; set; }
        public string ProviderAccountEMail { get; set; }
        public string ProviderAccountID { get; set; }
        public string AccountDescription { get; set; }
        public bool SyncContactsBirthdays { get; set; }
        /// <summary>
        /// Zero ticks stands for null in both directions: setting null stores 0, and 0 reads back
        /// as null, so a UtcDateTime whose Ticks is 0 cannot be kept. Example: setting a value with
        /// Ticks 5 stores 5 and reads back new UtcDateTime(5).
        /// </summary>
        public UtcDateTime? LastContactsUpdateTime
        {
            get
            {
                if (this.LastContactsUpdateTimeUtcTicks == 0)
                    return null;
                return new UtcDateTime(this.LastContactsUpdateTimeUtcTicks);
            }
            set
            {
                this.LastContactsUpdateTimeUtcTicks = value.HasValue ? value.Value.Ticks : 0;
            }
        }
        /// <summary>
        /// Backing value for LastContactsUpdateTime, so writing it directly also changes that
        /// property.
        /// </summary>
        public long LastContactsUpdateTimeUtcTicks { get; set; }
        public string AccountSecurityInfoDATA { get; set; }
        /// <summary>
        /// Follows the same zero-means-null rule as LastContactsUpdateTime.
        /// </summary>
        public UtcDateTime? LastContactsReceiveAttempt
        {
            get
            {
                if (this.LastContactsReceiveAttemptUtcTicks == 0)
                    return null;
                return new UtcDateTime(this.LastContactsReceiveAttemptUtcTicks);
            }
            set
            {
                this.LastContactsReceiveAttemptUtcTicks = value.HasValue ? value.Value.Ticks : 0;
            }
        }
        public long LastContactsReceiveAttemptUtcTicks { get; set; }
        /// <summary>
        /// Follows the same zero-means-null rule, backed by the tick field below.
        /// </summary>
        public UtcDateTime? NextNotificationSubscriptionDateTime
        {
            get
            {
                if (this.NextNotificationSubscriptionDateTimeUtcTicks == 0)
                    return null;
                return new UtcDateTime(this.NextNotificationSubscriptionDateTimeUtcTicks);
            }
            set
            {
                this.NextNotificationSubscriptionDateTimeUtcTicks = value.HasValue ? value.Value.Ticks : 0;
            }
        }
        public long NextNotificationSubscriptionDateTimeUtcTicks { get; set; }
        public int NotificationSubscriptionErrorCount { get; set; }
        public string LastContactsSyncState { get; set; }
        public string AccountOptions { get; set; }

    }
}
