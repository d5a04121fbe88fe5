/*
 * Event arguments that pass the AllSyncResults of a finished sync to subscribers.
 */
using BraneLin.Apps.Common.Types;
using XCalendarApp.Model.Data.SyncResults;

namespace XCalendarApp.ApplicationControl.Data;

public class SyncFinishedEventArgs : EventArgs<AllSyncResults>
{
	public SyncFinishedEventArgs(AllSyncResults allSyncResults)
		: base(allSyncResults)
	{
	}
}
