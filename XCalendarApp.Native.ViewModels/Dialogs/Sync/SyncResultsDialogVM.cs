/*
 * Dialog view model that lists every error from a finished sync run. Each error is wrapped in a
 * SyncErrorVM whose select command opens a SyncErrorDetailsDialogVM for that error.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using XCalendarApp.Common.Localization;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Native.XGui;

namespace XCalendarApp.Native.ViewModels.Dialogs.Sync
{
    public class SyncResultsDialogVM : DialogVMBase
    {
        AllSyncResults allSyncResults;

        public List<SyncErrorVM> SyncErrors { get; private set; }

        public SyncResultsDialogVM(AllSyncResults allSyncResults)
        {
            this.allSyncResults = allSyncResults;
            Title = Localizer.GetString("SyncErrorsDialogTitle");
            // ToList takes a snapshot when the dialog is created; the list is not rebuilt
            // afterwards.
            SyncErrors = allSyncResults.AllErrors.Select(e => new SyncErrorVM(e)).ToList();
        }

        public class SyncErrorVM : DialogVMBase
        {
            SyncResultError syncResultError;

            public string ErrorText { get { return syncResultError.ErrorMessage; } }

            public SyncErrorVM(SyncResultError syncResultError)
            {
                this.syncResultError = syncResultError;
            }

            /// <summary>
            /// Each selection creates a new details view model for this error.
            /// </summary>
            public void OnSelectErrorCommand()
            {
                Show(new SyncErrorDetailsDialogVM(syncResultError));
            }
        }
    }
}
