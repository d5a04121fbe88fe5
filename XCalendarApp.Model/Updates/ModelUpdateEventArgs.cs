/*
 * Event arguments carrying the UpdateRange that Model sends with each ModelUpdated event.
 */
using XCalendarApp.Common.Events;

namespace XCalendarApp.Model.Updates
{
  public class ModelUpdateEventArgs : EventArgs<UpdateRange>
  {
    public ModelUpdateEventArgs(UpdateRange updateRange)
      : base(updateRange)
    {

    }
  }
}
