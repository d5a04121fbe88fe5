/*
 * Draws the icon widget. If any IconWidget instance is placed, it builds one RemoteViews showing
 * today's abbreviated day name and day of month and applies it to all instances, and a tap
 * anywhere on the icon panel opens MainActivity. The context, component name and manager are
 * captured once in the constructor and reused by each Update.
 */
using System;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;
using BraneLin.Apps.Common.DependencyServices;
using Java.Lang;
using BraneLin.Apps.Common.Settings;
using PrideTia.Apps.Common;
using BraneLin.Apps.UI.Droid.Util;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Native.Droid.Views.Main;
using XCalendarApp.ViewModels.Widgets;

namespace XCalendarApp.Native.Droid.Widgets
{
    public class IconWidgetUpdater
    {
        private Context context;
        private ComponentName thisWidget; 
        private AppWidgetManager manager; 

        public IconWidgetUpdater()
        {
            context = Android.App.Application.Context;
            thisWidget = new ComponentName (context, Java.Lang.Class.FromType (typeof (IconWidget)).Name);
            manager = AppWidgetManager.GetInstance (context);
        }

        public bool IsWidgetOnScreen()
        {
            var widgetIds = manager.GetAppWidgetIds(thisWidget);
            return widgetIds.Length != 0;
        }

        /// <summary>
        /// Does nothing when no instance is placed, so calling Update with no widgets costs only
        /// the id lookup.
        /// </summary>
        public void Update()
        {
            if (IsWidgetOnScreen())
            {
                RemoteViews updateViews = BuildUpdate(context);
                manager.UpdateAppWidget(thisWidget, updateViews);            
            } 
        }

        RemoteViews BuildUpdate(Context context)
        {
            var remoteViews = new Android.Widget.RemoteViews(context.PackageName, Resource.Layout.widgetIcon);

            var currentDate = AppDateTime.Now;
            // Both values come from one read of AppDateTime.Now, so the day name and day number
            // always describe the same date, e.g. SAT and 14.
            remoteViews.SetTextViewText(Resource.Id.txtDay, currentDate.ToString("ddd").ToUpper());
            remoteViews.SetTextViewText(Resource.Id.txtDayOfMonth, currentDate.Day.ToString().ToUpper());

            var pendingIntent = GenerateClickIconPendingIntent();
            remoteViews.SetOnClickPendingIntent(Resource.Id.panelClickIcon, pendingIntent);

            return remoteViews;
        }

        private static PendingIntent GenerateClickIconPendingIntent()
        {
            var clickIntentTemplate = new Intent(Android.App.Application.Context, typeof(MainActivity));
		    return PendingIntent.GetActivity(Android.App.Application.Context, 0, clickIntentTemplate, PendingIntentFlags.Immutable);
        }
    }
}
