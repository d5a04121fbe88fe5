/*
 * Broadcast receiver for the month widget. Update and options-changed broadcasts redraw every
 * instance through MonthWidgetUpdater.Update(). The previous and next buttons send
 * ActionNavigateMonth broadcasts whose data URI carries the widget id and target month; OnReceive
 * parses these and redraws only that instance for that month. Each system entry point runs the
 * startup hook first and routes exceptions to the global handler.
 */
using System;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using Java.Lang;
using PrideTia.Apps.Common;
using Android.Net;
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.Native.Droid.Widgets
{
    [BroadcastReceiver(Label = "@string/widget_month_name", Exported = false)]
    [IntentFilter(new string[] { "android.appwidget.action.APPWIDGET_UPDATE"})]
    [MetaData("android.appwidget.provider", Resource = "@xml/widget_month")]
    public class MonthWidget : AppWidgetProvider
    {
        // Custom action set by MonthWidgetUpdater.setNavigatePendingIntent; it matches no
        // AppWidgetProvider action, so base.OnReceive leaves it to the code below.
        public const string ActionNavigateMonth = "ActionNavigateMonth";

        // Resizing changes how many appointment rows fit per week, so all instances are rebuilt.
        public override void OnAppWidgetOptionsChanged(Context context, AppWidgetManager appWidgetManager, int appWidgetId, Bundle newOptions)
        {
            base.OnAppWidgetOptionsChanged(context, appWidgetManager, appWidgetId, newOptions);
            DroidAppLifeCycleController.Instance.OnStartup("MonthWidget.OnAppWidgetOptionsChanged");

            try
            {
                var widgetUpdater = new MonthWidgetUpdater();
                widgetUpdater.Update();
            }
            catch(System.Exception ex) { GlobalExceptionHandler.HandleUnexpectedError(ex); }
        }

        public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
            DroidAppLifeCycleController.Instance.OnStartup("MonthWidget.OnUpdate");

            try
            {
                var widgetUpdater = new MonthWidgetUpdater();
                widgetUpdater.Update();
            }
            catch(System.Exception ex) { GlobalExceptionHandler.HandleUnexpectedError(ex); }
        }

        // Shows month dt on one instance without the today clamp that the parameterless Update
        // applies, so earlier months can be browsed.
        public void OnNavigate(Context context, int widgetId, AppDate dt)
        {
            try
            {
                var widgetUpdater = new MonthWidgetUpdater();
                widgetUpdater.Update(widgetId, dt);
            }
            catch(System.Exception ex) { GlobalExceptionHandler.HandleUnexpectedError(ex); }
        }

        public override void OnReceive(Context context, Intent intent)
        {
            base.OnReceive(context, intent);
            DroidAppLifeCycleController.Instance.OnStartup("MonthWidget.OnReceive");

            try
            {
                if(intent.Action == ActionNavigateMonth)
                {
                    // The URI path is widgetId/date, e.g. 42 followed by the date string, so the
                    // first segment is the id and the last is the month.
                    var dtString = intent.Data.LastPathSegment;
                    var widgetIdString = intent.Data.PathSegments[0];

                    // If either part fails to parse, the broadcast is ignored.
                    if(AppDate.TryParse(dtString, out AppDate dt) && int.TryParse(widgetIdString, out int widgetId))
                    {
                        OnNavigate(context, widgetId, dt);
                    }
                }
            }            
            catch (System.Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
        }
    }
}
