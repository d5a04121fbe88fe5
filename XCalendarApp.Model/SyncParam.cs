/*
 * Describes one sync request: a fixed reason plus an optional account or calendar that narrows
 * which accounts Model syncs.
 */
using XCalendarApp.Model.Data;

namespace XCalendarApp.Model
{
  public class SyncParam
  {
    public SyncParam(SyncReason syncReason)
    {
      this.SyncReason = syncReason;
    }

    public SyncReason SyncReason { get; private set; }
    public IAccount AccountToSync { get; set; }
    public ICalendar CalendarToSync { get; set; }
  }
}
