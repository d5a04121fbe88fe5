/*
 * Provider for the icon widget: each APPWIDGET_UPDATE broadcast runs the startup hook under its
 * own label and then delegates the redraw to WidgetUpdateService.Execute, so the class keeps no
 * state and ignores the ids it receives.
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
    [BroadcastReceiver(Label = "@string/widget_icon_name", Exported = false)]
    [IntentFilter(new string[] { "android.appwidget.action.APPWIDGET_UPDATE" })]
    [MetaData("android.appwidget.provider", Resource = "@xml/widget_icon")]
    public class IconWidget : AppWidgetProvider
    {
        public override void OnUpdate(Context context, AppWidgetManager appWidgetManager, int[] appWidgetIds)
        {
            DroidAppLifeCycleController.Instance.OnStartup("IconWidget.OnUpdate");

            // Failures go to the global handler so the receiver does not throw back to the system.
            try { WidgetUpdateService.Execute(); }
            catch(System.Exception ex) { GlobalExceptionHandler.HandleUnexpectedError(ex); }
        }
    }
}
