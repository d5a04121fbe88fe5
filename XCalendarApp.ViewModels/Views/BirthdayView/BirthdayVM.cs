/*
 * Shows one birthday in a dialog: a header color taken from the birthday's category, the contact's
 * name, a long date with weekday, and the new age when it is known. The constructor finds the
 * contact's account among the calendar accounts through a mediator query. When an account is
 * found, it is wrapped for display. If the contact also has no browser link of its own, a
 * provider-wide contacts page is used for iCloud and Microsoft accounts. The stored account and
 * contact IDs feed the debug dialog. The URL drives OpenInBrowserCommand.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Drawing;
using BraneLin.Apps.Common.Extensions;
using BraneLin.Apps.Common.Threading;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Dialogs;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Model.Data;
using XCalendarApp.Queries.Model;
using XCalendarApp.ViewModels.Colors;
using XCalendarApp.ViewModels.Dialogs.Debug;

namespace XCalendarApp.ViewModels.Views.BirthdayView;


public class BirthdayVM : DialogVMBase
{
    #region Account Class


    /// <summary>
    /// Adapts an account to IAccountInfo. The title is always the localized contacts header, and
    /// the description is the provider e-mail.
    /// </summary>
    public class AccountVM : VMBase, IAccountInfo
    {
        private IAccount account;


        public AccountVM(IAccount account)
        {
            this.account = account;
        }


        #region IAccountInfo Members

        public AccountType AccountType => account.AccountType;

        public string Title => Localizer.GetString("hdr_contacts");

        public string Description => account.ProviderAccountEMail;

        #endregion  
    }


    #endregion  Account Class


    private Guid _accountId;

    private UniqueModelID _contactId;

    private string? _openInBrowserUrl;
        
    public Color HeaderBackgroundColor { get; private set; }

    public string Name { get; private set; }

    public string Date { get; private set; }

    public bool AgeVisibility { get; private set; }

    public int? Age { get; private set; }

    /// <summary>
    /// True when the contact supplied a URL or the account type fallback below filled one in.
    /// </summary>
    public bool ShowOpenInBrowserUrl => !string.IsNullOrEmpty(_openInBrowserUrl);

    public AccountVM? Account { get; private set; } = null!;

    /// <summary>
    /// Read from the DebugSettings service on every access, so it follows changes to the debug
    /// switch.
    /// </summary>
    public bool DebugButtonVisible => XDependencyService.Get<DebugSettings>().DebugIsOn;




    public BirthdayVM(Birthday birthday)
    {
        var categoryColor = CategoryColors.GetColor(birthday.CategoryID);

        this.HeaderBackgroundColor = categoryColor;
               
        this.Title = Localizer.GetString("Birthday");

        this.Name = birthday.Contact.DisplayName;

        this.Date = birthday.StartDateTime.ToAppDateTime().DateTime.ToApplicationLongDateWithDay();

        // The age row is shown only when NewAge has a value.
        this.AgeVisibility = birthday.NewAge != null;

        this.Age = birthday.NewAge;

        this._accountId = birthday.Contact.AccountID;
        
        this._contactId = birthday.Contact.UniqueModelID;

        this._openInBrowserUrl = birthday.Contact.OpenInBrowserUrl;



        // FirstOrDefault yields null when no calendar account has the contact's AccountID. Account
        // then stays null and no fallback URL is chosen.
        var account = Mediator.Send<GetCalendarAccountsQuery, List<ICalendarAccount>>(new GetCalendarAccountsQuery()).FirstOrDefault(a => a.AccountID == birthday.Contact.AccountID);

        if (account != null)
        {
            this.Account = new AccountVM(account);

            // A URL from the contact itself takes precedence over the provider page.
            if (string.IsNullOrEmpty(_openInBrowserUrl))
            {
                // Account types not listed map to null, which leaves the URL empty and hides the
                // browser option.
                string? openUrl = account.AccountType switch
                {
                    AccountType.iCloud or AccountType.iCloudDevice => "https://www.icloud.com/contacts/",

                    AccountType.MicrosoftGraph or AccountType.Exchange => "https://outlook.live.com/people/0/",

                    _ => null
                };

                if (openUrl != null)
                    _openInBrowserUrl = openUrl;
            }
        }
    }



    public void OnDebugBirthdayCommand()
    {
        Show(new DebugBirthdayDialogVM(_accountId, _contactId));
    }


    public void OpenInBrowserCommand()
    {
        // The null-forgiving operator relies on a URL being set, which ShowOpenInBrowserUrl
        // reports.
        OpenUrl(_openInBrowserUrl!);

        CloseDialog();
    }
}
