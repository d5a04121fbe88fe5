/*
 * Refreshes the agenda, month and icon widgets once, in that order.
 */
using Android.App;
using Android.Appwidget;
using Android.Content;

namespace XCalendarApp.Native.Droid.Widgets
{
    public class WidgetUpdateService
    {
        /// <summary>
        /// No exception handling, so a throwing updater stops the ones after it.
        /// </summary>
        public static void Execute()
        {
            var agendaWidgetUpdater = new AgendaWidgetUpdater();
            agendaWidgetUpdater.Update();

            var monthWidgetUpdater = new MonthWidgetUpdater();
            monthWidgetUpdater.Update();

            var iconWidgetUpdater = new IconWidgetUpdater();
            iconWidgetUpdater.Update();
        }
    }
}
