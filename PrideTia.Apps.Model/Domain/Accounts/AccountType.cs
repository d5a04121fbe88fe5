namespace PrideTia.Apps.Model.Domain.Accounts;

/// <summary>
/// Values are explicit and 1 is skipped; renaming a member changes its localization keys.
/// </summary>
public enum AccountType
{
  Exchange = 0,
  Google = 2,
  Facebook = 3,
  Microsoft = 4,
  WebCal = 5,
  iCloud = 6,
  CalDAV = 7,
  Yahoo = 8,
  GoogleCalDav = 9,
  iCloudDevice = 10, // the system iCloud calendar on an ios device
  Synology = 11,
  Nextcloud = 12,
  OwnCloud = 13,
  GMX = 14,
  MailboxOrg = 15,
  MicrosoftGraph = 16,
  TaskApp = 17
}
