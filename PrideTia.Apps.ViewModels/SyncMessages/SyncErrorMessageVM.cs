/*
 * Summary row for a sync that finished with errors. Its message includes the error count, and its
 * view command opens either the details of the single error or the list of errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrideTia.Apps.Model.Domain.Sync;
using PrideTia.Apps.ViewModels.Dialogs.Sync;

namespace PrideTia.Apps.ViewModels.SyncMessages;

public class SyncErrorMessageVM : VMBase
{
    private readonly List<SyncResultError> _syncErrors;
    public static string ButtonViewText { get => Localizer.GetString("btnView"); }
    public string Message { get; private set; }
    
    public SyncErrorMessageVM(List<SyncResultError> syncErrors)
    {
        _syncErrors = syncErrors;
        // syncErrors must not be null here, because Count is read directly.
        Message = Localizer.GetString("SyncCompletedWithErrors", syncErrors.Count);
    }
    
    public void OnViewCommand()
    {
        // A null or empty list does nothing. One error goes straight to its details dialog, and
        // two or more errors open the list dialog.
        if (_syncErrors is { Count: > 0 })
        {
            switch (_syncErrors.Count)
            {
                case 1:
                    Show(new SyncErrorDetailsDialogVM(_syncErrors.Single()));
                    break;
                default:
                    Show(new SyncResultsDialogVM(_syncErrors));
                    break;
            }
        }
    }
}
