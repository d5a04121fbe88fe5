/*
 * Renders the agenda widget's RemoteViews and pushes them to every placed instance of
 * AgendaWidget. The constructor captures the application context, the provider's ComponentName and
 * the AppWidgetManager. Update checks that at least one instance exists, builds one RemoteViews
 * that is applied to all of them, and then tells the manager to reload the list. The header shows
 * today's day and date in the colours from WidgetSettings, and the list rows come from
 * WidgetListRemoteViewsFactory. Header texts and buttons open MainActivity, carrying a URI where a
 * specific action is wanted.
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
using BraneLin.Apps.Common.Droid.Extensions;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Native.Droid.Views.Main;
using XCalendarApp.ViewModels.Widgets;

namespace XCalendarApp.Native.Droid.Widgets
{
    public class AgendaWidgetUpdater
    {
        private Context context;
        private ComponentName thisWidget; 
        private AppWidgetManager manager; 

        public AgendaWidgetUpdater()
        {
            context = Android.App.Application.Context;
            // Identifies the provider by its Java class name, so GetAppWidgetIds returns only
            // agenda widget instances and not those of the other widgets.
            thisWidget = new ComponentName (context, Java.Lang.Class.FromType (typeof (AgendaWidget)).Name);
            manager = AppWidgetManager.GetInstance (context);
        }

        /// <summary>
        /// True when the launcher has at least one agenda widget placed; zero ids means there is
        /// nothing to draw.
        /// </summary>
        public bool IsWidgetOnScreen()
        {
            var widgetIds = manager.GetAppWidgetIds(thisWidget);
            return widgetIds.Length != 0;
        }

        public void Update()
        {
            if (IsWidgetOnScreen())
            {
                RemoteViews updateViews = BuildUpdate(context);
                manager.UpdateAppWidget(thisWidget, updateViews);

                // The layout goes to all ids at once, but the list contents come from the remote
                // adapter, so the collection must be told its data changed or it keeps showing the
                // old rows.
                var widgetIds = manager.GetAppWidgetIds(thisWidget);
                manager.NotifyAppWidgetViewDataChanged(widgetIds, Resource.Id.lsItems);            
            } 
        }

        RemoteViews BuildUpdate(Context context)
        {
            var remoteViews = new Android.Widget.RemoteViews(context.PackageName, Resource.Layout.widgetAgenda);

            var backgroundColor = WidgetSettings.Instance.GetBackgroundXColor().ToPlatformColor();
            var textColor = WidgetSettings.Instance.GetTextXColor().ToPlatformColor();

            remoteViews.SetInt(Resource.Id.PanelHeader, "setBackgroundColor", backgroundColor);

            // Abbreviated day name in the current culture, upper-cased, e.g. Mon becomes MON; the
            // line below uses d MMMM, e.g. 5 March.
            remoteViews.SetTextViewText(Resource.Id.txtHeaderDay, AppDateTime.Now.ToString("ddd").ToUpper());
            remoteViews.SetTextColor(Resource.Id.txtHeaderDay, textColor);
            remoteViews.SetTextViewText(Resource.Id.txtHeaderDate, AppDateTime.Now.ToString("d MMMM"));
            remoteViews.SetTextColor(Resource.Id.txtHeaderDate, textColor);

            // Set up the collection
            var svcIntent = new Intent(context, typeof(WidgetListRemoteViewsFactory));
            // The list rows are built by WidgetListRemoteViewsFactory through this intent;
            // txtNoData replaces the list whenever the adapter yields no items.
            remoteViews.SetRemoteAdapter(Resource.Id.lsItems, svcIntent);
            remoteViews.SetTextViewText(Resource.Id.txtNoData, AgendaWidgetVM.WidgetAppointmentsEmptyMessage);
            remoteViews.SetTextColor(Resource.Id.txtNoData, textColor);
            remoteViews.SetEmptyView(Resource.Id.lsItems, Resource.Id.txtNoData);

            // The colour filter tints the button icons with the text colour so they match the
            // header text.
            remoteViews.SetInt(Resource.Id.btnAdd, "setColorFilter", textColor);
            remoteViews.SetInt(Resource.Id.btnSettings, "setColorFilter", textColor);

            // Create an Intent to launch MainActivity
            var titlePendingIntent = GenerateClickTitlePendingIntent();
            remoteViews.SetOnClickPendingIntent(Resource.Id.txtHeaderDay, titlePendingIntent);
            remoteViews.SetOnClickPendingIntent(Resource.Id.txtHeaderDate, titlePendingIntent);

            // Each button gets its own URI, and because intent equality includes the data, the
            // pending intents stay distinct despite sharing request code 0.
            setPendingIntent(remoteViews, Resource.Id.btnAdd, XUri.CreateAddAppointmentUri());
            setPendingIntent(remoteViews, Resource.Id.btnSettings, XUri.CreateOpenWidgetSettingUri());

            // Set up the pending intent template for each item in the collection
            var pendingIntentTemplate = GenerateAppointmentPendingIntentTemplate();
            remoteViews.SetPendingIntentTemplate(Resource.Id.lsItems, pendingIntentTemplate);

            return remoteViews;
        }

        private void setPendingIntent(RemoteViews remoteViews, int id, System.Uri xUri)
        {
            var clickIntent = new Intent(Android.App.Application.Context, typeof(MainActivity));
            var uri = xUri.ToPlatformUri();
            clickIntent.SetData(uri);
            var clickPendingIntent = PendingIntent.GetActivity(Android.App.Application.Context, 0, clickIntent, PendingIntentFlags.Immutable);

            remoteViews.SetOnClickPendingIntent(id, clickPendingIntent);
        }

        private static PendingIntent GenerateClickTitlePendingIntent()
        {
            var clickIntent = new Intent(Android.App.Application.Context, typeof(MainActivity));
            return PendingIntent.GetActivity(Android.App.Application.Context, 0, clickIntent, PendingIntentFlags.Immutable);
        }

        /// <summary>
        /// Template for clicks on list rows: it must be mutable because the per-row fill-in intents
        /// are merged into it when a row is tapped.
        /// </summary>
        private static PendingIntent GenerateAppointmentPendingIntentTemplate()
        {
            var clickIntentTemplate = new Intent(Android.App.Application.Context, typeof(MainActivity));
            var clickPendingIntentTemplate = PendingIntent.GetActivity(Android.App.Application.Context, 0, clickIntentTemplate, PendingIntentFlags.Mutable);
            return clickPendingIntentTemplate;
        }
    }
}
