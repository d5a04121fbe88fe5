/*
 * Event arguments that carry the AllSyncResults of a finished sync, passed unchanged to the
 * generic EventArgs base.
 */
using System;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Common.Events;

namespace XCalendarApp.Model
{
  public class SyncFinishedEventArgs : EventArgs<AllSyncResults>
  {
    public SyncFinishedEventArgs(AllSyncResults allSyncResults)
      : base(allSyncResults)
    { 
      
    }
  }
}
