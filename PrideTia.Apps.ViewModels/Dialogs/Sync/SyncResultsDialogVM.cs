/*
 * Lists several sync errors, wrapping each in a SyncErrorVM whose select command opens the details
 * dialog for that error.
 */
using System.Collections.Generic;
using System.Linq;
using PrideTia.Apps.Model.Domain.Sync;

namespace PrideTia.Apps.ViewModels.Dialogs.Sync;

public class SyncResultsDialogVM : DialogVMBase
{
    public List<SyncErrorVM> SyncErrors { get; private set; }
    
    public SyncResultsDialogVM(List<SyncResultError> syncErrors)
    {
        Title = Localizer.GetString("SyncErrorsDialogTitle");
        // The rows are built once, so later changes to the passed list are not reflected. A null
        // list throws here.
        SyncErrors = syncErrors.Select(e => new SyncErrorVM(e)).ToList();
    }
    
    /// <summary>
    /// Each row derives from DialogVMBase, which gives it the Show call used by its select command.
    /// </summary>
    public class SyncErrorVM : DialogVMBase
    {
        private SyncResultError _syncResultError;

        public SyncErrorVM(SyncResultError syncResultError)
        {
            _syncResultError = syncResultError;
        }

        public string ErrorText => _syncResultError.ErrorMessage;

        public void OnSelectErrorCommand()
        {
            Show(new SyncErrorDetailsDialogVM(_syncResultError));
        }

    }
}
