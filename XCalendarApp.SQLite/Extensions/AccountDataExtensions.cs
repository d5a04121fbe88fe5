/*
 * Maps account data between the domain AccountData type and the AccountEntity table type. Both
 * methods copy the same thirteen properties by plain assignment, with no conversion or defaults. A
 * property added to either type must be added to both methods, or it is silently lost on a
 * save-and-load round trip. Calling either method on a null instance throws NullReferenceException
 * at the first property read.
 */
using XCalendarApp.ProviderBase.Data;
using XCalendarApp.SQLite.Entities;

namespace XCalendarApp.SQLite.Extensions;

internal static class AccountDataExtensions
{
    /// <summary>
    /// Builds the row to persist from the domain object.
    /// </summary>
    public static AccountEntity ToEntity(this AccountData accountData)
    {
        return new AccountEntity
        {
            AccountID = accountData.AccountID,

            AccountType = accountData.AccountType,
            ProviderAccountEMail = accountData.ProviderAccountEMail,
            ProviderAccountID = accountData.ProviderAccountID,
            AccountDescription = accountData.AccountDescription,
            SyncContactsBirthdays = accountData.SyncContactsBirthdays,
            LastContactsUpdateTimeUtcTicks = accountData.LastContactsUpdateTimeUtcTicks,
            AccountSecurityInfoDATA = accountData.AccountSecurityInfoDATA,
            LastContactsReceiveAttemptUtcTicks = accountData.LastContactsReceiveAttemptUtcTicks,
            NextNotificationSubscriptionDateTimeUtcTicks = accountData.NextNotificationSubscriptionDateTimeUtcTicks,
            NotificationSubscriptionErrorCount = accountData.NotificationSubscriptionErrorCount,
            LastContactsSyncState = accountData.LastContactsSyncState,
            AccountOptions = accountData.AccountOptions
        };
    }

    /// <summary>
    /// Builds the domain object from a loaded row; it mirrors ToEntity property for property.
    /// </summary>
    public static AccountData ToAccountData(this AccountEntity accountEntity)
    {
        return new AccountData
        {
            AccountID = accountEntity.AccountID,
            AccountType = accountEntity.AccountType,
            ProviderAccountEMail = accountEntity.ProviderAccountEMail,
            ProviderAccountID = accountEntity.ProviderAccountID,
            AccountDescription = accountEntity.AccountDescription,
            SyncContactsBirthdays = accountEntity.SyncContactsBirthdays,
            LastContactsUpdateTimeUtcTicks = accountEntity.LastContactsUpdateTimeUtcTicks,
            AccountSecurityInfoDATA = accountEntity.AccountSecurityInfoDATA,
            LastContactsReceiveAttemptUtcTicks = accountEntity.LastContactsReceiveAttemptUtcTicks,
            NextNotificationSubscriptionDateTimeUtcTicks = accountEntity.NextNotificationSubscriptionDateTimeUtcTicks,
            NotificationSubscriptionErrorCount = accountEntity.NotificationSubscriptionErrorCount,
            LastContactsSyncState = accountEntity.LastContactsSyncState,
            AccountOptions = accountEntity.AccountOptions
        };
    }
}
