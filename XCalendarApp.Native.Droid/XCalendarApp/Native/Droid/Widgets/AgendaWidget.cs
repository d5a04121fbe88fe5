/*
 * Android home-screen widget provider for the agenda widget: on each system update broadcast it
 * runs the app's startup hook, labelled with its own entry point, and then hands all redrawing to
 * WidgetUpdateService.Execute, ignoring the manager and ids it is given.
 */
using System;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using Java.Lang;
using PrideTia.Apps.Common;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Native.Droid.Views.Main;
using XCalendarApp.ViewModels.Widgets;
using PrideTia.Apps.ViewModels;

namespace XCalendarApp.Native.Droid.Widgets
{
    [BroadcastReceiver(Label = "@string/widget_agenda_name", Exported = false)]
    [IntentFilter(new string[] { "android.appwidget.action.APPWIDGET_UPDATE" })]
    [MetaData("android.appwidget.provider", Resource = "@xml/widget_agenda")]
    public class AgendaWidget : AppWidgetProvider
    {
        public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
            DroidAppLifeCycleController.Instance.OnStartup("AgendaWidget.OnUpdate");

            // Any exception is passed to the global handler instead of escaping the broadcast
            // receiver.
            try { WidgetUpdateService.Execute(); }
            catch(System.Exception ex) { GlobalExceptionHandler.HandleUnexpectedError(ex); }
        }
    }
}
