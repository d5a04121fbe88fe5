/*
 * Message row for an account that has an authorization error. Its repair command creates the
 * connect-account dialog for the account's type, passing the account itself, and shows it.
 */
using System;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.ViewModels.Dialogs.Accounts;

namespace PrideTia.Apps.ViewModels.SyncMessages;

public class AccountErrorMessageVM : VMBase
{
    private readonly IBaseAccount account;
    
    public AccountErrorMessageVM(IBaseAccount account)
    {
        this.account = account;
        // The localized template receives the account type title and the account e-mail as its two
        // format arguments.
        Message = Localizer.GetString("AuthorizationErrorInAccount", AccountTypeFormatter.AccountTypeTitle(account.AccountType), account.ProviderAccountEMail);
    }
    
    public static string ButtonRepairText
    {
        get => Localizer.GetString("btnRepair");
    }
    
    public string Message { get; private set; }
    
    /// <summary>
    /// Dialog creation is awaited inside async void, so the catch is what stops a failure from
    /// escaping. Failures go to the fatal handler.
    /// </summary>
    public async void OnRepairCommand()
    {
        try
        {
            Show(await ConnectAccountDialogBaseVM.CreateConnectAccountDialogVM(account.AccountType, account));
        }
        catch (Exception e)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
        }
    }

}
