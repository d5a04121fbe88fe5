/*
 * Shows a notice that a sync finished with errors, giving the error count, and opens a dialog with
 * the full results when the user asks.
 */
using System;
using System.Linq;
using System.Text;
using XCalendarApp.Common;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Native.ViewModels.Dialogs.Sync;

namespace XCalendarApp.Native.ViewModels.Messages
{
    public class SyncErrorMessageVM : VMBase
    {
        private AllSyncResults allSyncResults;

        public SyncErrorMessageVM(AllSyncResults allSyncResults)
        {
            this.allSyncResults = allSyncResults;
            // The count is read once here, so the text stays fixed even if the results object
            // changes later.
            Message = Localizer.GetString("SyncCompletedWithErrors", allSyncResults.AllErrors.Count);
        }

        public static string ButtonViewText { get { return Localizer.GetString("btnView"); } }

        public string Message
        {
            get;
            private set;
        }

        /// <summary>
        /// Opens the results dialog only when results were supplied; otherwise it does nothing.
        /// </summary>
        public void OnViewCommand()
        {
            if (allSyncResults != null)
            {
                Show(new SyncResultsDialogVM(allSyncResults));
            }
        }
    }
}
