/*
 * Event arguments type with no data beyond the base EventArgs.
 */
using System;

namespace XCalendarApp.Model.Updates
{
  public class TaskModelUpdateEventArgs : EventArgs
  {
  }
}
