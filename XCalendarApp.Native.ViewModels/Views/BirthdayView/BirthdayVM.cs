/*
 * Prepares what the birthday dialog shows: a header colour from the birthday's category, the
 * contact's name, the start date as a long date with the weekday, an optional age, and a link to
 * open the contact in a browser. The constructor looks up the account that owns the contact among
 * the calendar accounts. If it finds one, it wraps that account for display. When the contact has
 * no URL of its own, it falls back to a provider-wide contacts page for some account types.
 * OpenInBrowserCommand opens whichever URL was settled on and then closes the dialog.
 */
using System.Linq;
using XCalendarApp.ApplicationControl;
using XCalendarApp.Common;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Web;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Native.ViewModels.Colors;
using XCalendarApp.Native.ViewModels.Dialogs;

namespace XCalendarApp.Native.ViewModels.Views.BirthdayView
{
    public class BirthdayVM : DialogVMBase
    {
        public XColor HeaderBackgroundColor { get; private set; }

        public string Name { get; private set; }

        public string Date { get; private set; }

        public bool AgeVisibility { get; private set; }

        public int? Age { get; private set; }

        private string _openInBrowserUrl;

        /// <summary>
        /// Only becomes true once the constructor, including its fallback, has left a non-empty
        /// URL.
        /// </summary>
        public bool ShowOpenInBrowserUrl
        {
            get
            {
                return !string.IsNullOrEmpty(_openInBrowserUrl);
            }
        }

        public AccountVM Account { get; private set; }

        /// <summary>
        /// Exposes the account's type and e-mail address; the title is the same localized string
        /// for every account.
        /// </summary>
        public class AccountVM : VMBase
        {
            private IAccount account;

            public AccountVM(IAccount account)
            {
                this.account = account;
            }

            public AccountType AccountType
            {
                get
                {
                    return account.AccountType;
                }
            }

            public string Title
            {
                get
                {
                    return Localizer.GetString("hdr_contacts");
                }
            }

            public string Description
            {
                get
                {
                    return account.ProviderAccountEMail;
                }
            }
        }

        public BirthdayVM(Birthday birthday)
        {
            HeaderBackgroundColor = CategoryColors.GetColor(birthday.CategoryID);
                
            Title = "Birthday".L();
            Name = birthday.Contact.DisplayName;
            Date = birthday.StartDateTime.ToAppDateTime().DateTime.ToApplicationLongDateWithDay();

            // True whenever NewAge has a value, including 0.
            AgeVisibility = birthday.NewAge != null;
            Age = birthday.NewAge;

            _openInBrowserUrl = birthday.Contact.OpenInBrowserUrl;

            // Takes the first account whose ID matches the contact's; if none matches, Account
            // stays null and no fallback URL is chosen.
            var account = CalendarApplication.Instance.GetCalendarAccounts().Where(a => a.AccountID == birthday.Contact.AccountID).FirstOrDefault();
            if (account != null)
            {
                Account = new AccountVM(account);

                // The contact's own URL takes precedence; only iCloud/iPhone and Outlook/Office365
                // accounts get a fallback, and other types leave the URL empty, so
                // ShowOpenInBrowserUrl stays false.
                if (string.IsNullOrEmpty(_openInBrowserUrl))
                {
                    switch (account.AccountType)
                    {
                        case AccountType.iCloud:
                        case AccountType.iPhone:
                            _openInBrowserUrl = "https://www.icloud.com/contacts/";
                            break;
                        case AccountType.Outlook:
                        case AccountType.Office365:
                            _openInBrowserUrl = "https://outlook.live.com/people/0/";
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the URL settled on in the constructor, then closes the dialog.
        /// </summary>
        public void OpenInBrowserCommand()
        {
            WebBrowser.OpenUrl(_openInBrowserUrl);
            CloseDialog();
        }
    }
}
