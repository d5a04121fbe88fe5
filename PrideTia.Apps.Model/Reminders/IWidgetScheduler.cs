/*
 * Contract with a single parameterless Schedule call for widgets.
 */
namespace PrideTia.Apps.Model.Reminders;

public interface IWidgetScheduler
{
  void Schedule();
}
