using System.Resources;

namespace XCalendarApp.Model.Settings
{
    /// <summary>
    /// Account type which are supported by this
    /// application. It is persistent and written
    /// to file. DO NOT CHANGE IT!
    /// </summary>
    public enum AccountType
    {
        /// <summary>
        /// EWS based Exchange account
        /// </summary>
        Exchange = 0,

        /// <summary>
        /// Google account
        /// </summary>
        Google = 2,

        /// <summary>
        /// The numeric value is written to file with the account, so keep 3 even if Facebook
        /// accounts are no longer offered, and never reuse it for another kind. Value 1 is
        /// unassigned here; reusing it would make stored data read back as the new kind.
        /// </summary>
        Facebook = 3,

        /// <summary>
        /// Outlook.Live.com Calendar
        /// (not EWS based)
        /// </summary>
        Microsoft = 4,

        /// <summary>
        /// WebCal link account
        /// </summary>
        WebCal = 5,

        /// <summary>
        /// iCloud CalDav account
        /// </summary>
        iCloud = 6,

        /// <summary>
        /// Generic CalDav based account
        /// </summary>
        CalDAV = 7,

        /// <summary>
        /// Yahoo CalDav based account
        /// Properties like UserID, Password etc
        /// are defined as accountProperties
        /// </summary>
        Yahoo = 8,

        /// <summary>
        /// Google Calendar accessed over CalDav
        /// Properties like UserID, Password etc
        /// are defined as accountProperties
        /// </summary>        
        GoogleCalDav = 9,

        /// <summary>
        /// iCloud account added as as a device
        /// user id: iCloud account name (typically an email)
        /// password: app specific password
        /// url: device specific URL, in the form of 
        /// https://pXX-caldav.icloud.com/<NNNNN>/
        /// where XX is a number and <NNNNN> is a userId specific 
        /// number, something like 12345678
        ///     
        /// to generate an app specific password please go to:
        /// https://appleid.apple.com/account/manage
        /// and generate one there (under "App-Specific Passwords" section)
        /// </summary>
        iCloudDevice = 10,

        /// <summary>
        /// A Synology Calendar account
        /// 
        /// used properties:
        /// Url (server FQDN/IP)
        /// UserName
        /// Password
        /// </summary>
        Synology = 11,

        /// <summary>
        /// A Nextcloud Calendar account
        /// 
        /// used properties:
        /// Url (server FQDN/IP)
        /// UserName
        /// Password
        /// </summary>
        Nextcloud = 12,

        /// <summary>
        /// A ownCloud Calendar account
        /// 
        /// used properties:
        /// Url (server FQDN/IP)
        /// UserName
        /// Password
        /// </summary>
        OwnCloud = 13,

        /// <summary>
        /// A GMX Calendar account
        /// 
        /// used properties:
        /// - Url (server FQDN/IP)
        /// - UserName
        /// - Password
        /// The supported protocol is CalDav
        /// </summary>
        GMX = 14,

        /// <summary>
        /// An MailboxOrg Calendar account
        /// 
        /// used properties:
        /// - Url (server FQDN/IP)
        /// - UserName
        /// - Password
        /// The supported protocol is CalDav
        /// </summary>
        MailboxOrg = 15,
        
        /// <summary>
        /// An Microsoft Graph Calendar account
        /// </summary>
        MicrosoftGraph = 16,
    }
}
