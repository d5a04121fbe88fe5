/*
 * Builds a tree of sync results. Each node keeps its own errors, its added, updated and deleted
 * counts, and an UpdateRange. AddSubResult stores a child and folds its counts and range into the
 * parent, while AllErrors gathers the errors of the whole subtree when read.
 */
using System;
using System.Collections.Generic;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Model.Updates;
using PrideTia.Apps.Model.Extensions;

namespace XCalendarApp.Model.Data.SyncResults
{
    public class SyncResult
    {
        public List<PrideTia.Apps.Model.Domain.Sync.SyncResultError> Errors { get; private set; } = new List<PrideTia.Apps.Model.Domain.Sync.SyncResultError>();

        public UpdateRange UpdateRange { get; set; } = new UpdateRange();

        public virtual List<SyncResult> SubSyncResults { get; set; } = new List<SyncResult>();

        public SyncResult()
        {
        }

        public int Added { get; set; }

        public int Updated { get; set; }

        public int Deleted { get; set; }

        /// <summary>
        /// The sums are taken when the child is attached, so later changes to the child do not
        /// reach the parent. For example, a parent at Added 2 that takes a child at Added 3 goes to
        /// 5 and stays there.
        /// </summary>
        public virtual void AddSubResult(SyncResult syncResult)
        {
            SubSyncResults.Add(syncResult);
            this.Added += syncResult.Added;
            this.Updated += syncResult.Updated;
            this.Deleted += syncResult.Deleted;
            UpdateRange.Merge(syncResult.UpdateRange);
        }

        /// <summary>
        /// Returns a new list on each read, with the node's own errors first, then each
        /// sub-result's AllErrors, depth first and in attach order.
        /// </summary>
        public virtual IList<PrideTia.Apps.Model.Domain.Sync.SyncResultError> AllErrors
        {
            get
            {
                var list = new List<PrideTia.Apps.Model.Domain.Sync.SyncResultError>();
                list.AddRange(Errors);
                foreach (var r in SubSyncResults)
                {
                    list.AddRange(r.AllErrors);
                }
                return list;
            }
        }

        /// <summary>
        /// Fills the library error type with account info when an account is given, plus the
        /// message, the full exception text and the action's enum name; a null ex throws.
        /// </summary>
        public virtual void AddError(IAccount account, System.Exception ex, SyncAction action, string actionDetails = null)
        {
            PrideTia.Apps.Model.Domain.Sync.SyncResultError error = new PrideTia.Apps.Model.Domain.Sync.SyncResultError();
            error.AccountInfo = account?.ToAccountInfo();
            error.ErrorMessage = ex.Message;
            error.Details = ex.FormatFullException();
            error.Action = action.ToString();
            error.ActionDetails = actionDetails;

            Errors.Add(error);
        }
    }

    public class SyncResultError
    {
        public IAccount Account { get; set; }
        public string SyncResultName { get; set; }
        public string ErrorMessage { get; set; }
        public string Details { get; set; }
        public SyncAction Action { get; set; }
        public string ActionDetails { get; set; }

        public SyncResultError()
        {
        }
    }
}
