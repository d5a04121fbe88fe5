/*
 * Turns an overall sync result code into a localized status message, which is fixed at
 * construction.
 */
using System;
using PrideTia.Apps.Model.Domain.Sync;

namespace PrideTia.Apps.ViewModels.SyncMessages;

public class SyncMessageVM : VMBase
{
    public string Message { get; private set; }
    
    public SyncMessageVM(SyncResultCode allSyncResultCode)
    {
        // The two connectivity messages are lower-cased using the current culture, and the other
        // messages are used as localized. Any other code, including an enum member added later,
        // makes the constructor throw ArgumentException.
        switch (allSyncResultCode)
        {
            case SyncResultCode.Succes:
                Message = Localizer.GetString("SyncCompleted");
                break;
            case SyncResultCode.NoInternet:
                Message = Localizer.GetString("NoInternetAvailable").ToLower();
                break;
            case SyncResultCode.NoNetwork:
                Message = Localizer.GetString("NoNetworkAvailable").ToLower();
                break;
            case SyncResultCode.Cancelled:
                Message = Localizer.GetString("SyncCancelled");
                break;
            default:
                throw new ArgumentException("Unknown allSyncResultCode:" + allSyncResultCode);
        }
    }
}
