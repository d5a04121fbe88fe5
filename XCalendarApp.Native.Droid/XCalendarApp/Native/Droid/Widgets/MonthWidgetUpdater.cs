/*
 * Builds and applies the month-grid view for each placed MonthWidget instance. Every instance
 * remembers its displayed month in app settings under a per-widget key. Update() reloads that
 * month, moves it up to today if it lies in the past, and redraws, while Update(id, date) stores
 * the given month and redraws one instance. A redraw measures the widget's height to decide how
 * many appointment rows each week holds (one to four). It then fills the header and day-name row,
 * adds one week view per non-null week, and places each calendar item into its row using a layout
 * chosen by start column and length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Net;
using Android.OS;
using Android.Widget;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using Java.Lang;
using BraneLin.Apps.Common.Settings;
using PrideTia.Apps.Common;
using BraneLin.Apps.UI.Droid.Util;
using PrideTia.Apps.Native.Droid.Util;
using XCalendarApp.Common.Timezones.DateTimes;
using Android.Graphics;
using XCalendarApp.Native.Droid.Views;
using XCalendarApp.Native.Droid.Views.Main;
using XCalendarApp.ViewModels.Widgets;
using BraneLin.Apps.Common.Droid.Extensions;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Views.MonthView;

namespace XCalendarApp.Native.Droid.Widgets
{
    public class MonthWidgetUpdater
    {
        private Context context;
        private ComponentName thisWidget; 

        private AppWidgetManager manager; 

        /// <summary>
        /// Captured once; every later call on this instance reuses the same context, provider
        /// component and manager.
        /// </summary>
        public MonthWidgetUpdater()
        {
            context = Android.App.Application.Context;
            thisWidget = new ComponentName (context, Java.Lang.Class.FromType (typeof (MonthWidget)).Name);
            manager = AppWidgetManager.GetInstance (context);
        }

        /// <summary>
        /// Redraws every placed instance, each with its own stored month.
        /// </summary>
        public void Update()
        {
            foreach (int widgetId in manager.GetAppWidgetIds(thisWidget))
            {
                var dt = getCurrentMonth(widgetId);
                // A stored date earlier than today is replaced by today, so periodic updates bring
                // a widget left on a past month back to the present.
                if(dt < AppDate.Today)
                    dt = AppDate.Today;
                Update(widgetId, dt);
            }
        }

        private AppDate getCurrentMonth(int widgetId)
        {
            // The key is MonthWidget plus the id, e.g. MonthWidget42; when nothing is stored,
            // today's string is parsed. TryParse's result is ignored, so an unparsable value
            // yields whatever TryParse leaves in dtWidget.
            AppDate.TryParse(XDependencyService.Get<IAppSettings>().GetSetting($"MonthWidget{widgetId}", AppDate.Today.ToString()), out AppDate dtWidget);
            return dtWidget;
        }

        private void setCurrentMonth(int widgetId, AppDate dtWidget)
        {
            XDependencyService.Get<IAppSettings>().SetSetting($"MonthWidget{widgetId}", dtWidget.ToString());
        }

        public void Update(int widgetId, AppDate widgetDate)
        {
            // Stored before rendering so the next parameterless Update redraws this month instead
            // of an older one.
            setCurrentMonth(widgetId, widgetDate);
            RemoteViews updateViews = BuildUpdate(context, widgetDate, widgetId);
            manager.UpdateAppWidget(widgetId, updateViews); 
        }

        RemoteViews BuildUpdate(Context context, AppDate widgetDate, int widgetId)
        {
            var monthVM = new ViewModels.Widgets.MonthWidgetVM(widgetDate).GetMonth(widgetDate);
            // Measured from the built month model because the space per week depends on how many
            // non-null weeks it has.
            int maxAppointmentRows = CalculateMaxAppointmentRows(widgetId, monthVM);
            var remoteViews = new Android.Widget.RemoteViews(context.PackageName, Resource.Layout.widgetMonthGridView);

            var backgroundColor = WidgetSettings.Instance.GetBackgroundXColor().ToPlatformColor();
            var textColor = WidgetSettings.Instance.GetTextXColor().ToPlatformColor();

            SetHeaderData(widgetDate, widgetId, monthVM, remoteViews, backgroundColor, textColor);

            createRowWidgets(maxAppointmentRows, out int rows_widget, out int[] rowsWidgets);
            // createRowWidgets clamps the row count to 1..4, e.g. 0 or a negative count becomes 1
            // and 7 becomes 4; setDay uses this clamped value for its +N overflow.
            maxAppointmentRows = rowsWidgets.Length;

            remoteViews.RemoveAllViews(Resource.Id.panelWeeks);
            foreach (MonthWeekVM w in monthVM.Weeks)
            {
                // Null weeks are skipped, matching CalculateMaxAppointmentRows, which counts only
                // non-null weeks.
                if(w != null)
                {
                    var weekVM = w as MonthWeekVM;
                    // Each week inflates the layout picked by createRowWidgets, whose row panels
                    // are listed in rowsWidgets.
                    var weekView = new Android.Widget.RemoteViews(context.PackageName, rows_widget);
                    remoteViews.AddView(Resource.Id.panelWeeks, weekView);

                    // Indices 0..6 map the day cells from left to right onto the week's Days and
                    // TotalAppointments entries.
                    setDay(weekView, Resource.Id.txtDay1, weekVM, maxAppointmentRows, 0, backgroundColor);
                    setDay(weekView, Resource.Id.txtDay2, weekVM, maxAppointmentRows, 1, backgroundColor);
                    setDay(weekView, Resource.Id.txtDay3, weekVM, maxAppointmentRows, 2, backgroundColor);
                    setDay(weekView, Resource.Id.txtDay4, weekVM, maxAppointmentRows, 3, backgroundColor);
                    setDay(weekView, Resource.Id.txtDay5, weekVM, maxAppointmentRows, 4, backgroundColor);
                    setDay(weekView, Resource.Id.txtDay6, weekVM, maxAppointmentRows, 5, backgroundColor);
                    setDay(weekView, Resource.Id.txtDay7, weekVM, maxAppointmentRows, 6, backgroundColor);

                    var items = weekVM.CalendarItems.Items;
                    RenderCalendarItems(weekView, rowsWidgets, items);
                }
            }

            return remoteViews;
        }

        /// <summary>
        /// Maps a row count to a week layout and the ids of its row panels: 2 or 3 give that many
        /// rows, 1 or less gives one, and anything above 3 gives four.
        /// </summary>
        private void createRowWidgets(int maxAppointmentRows, out int rows_widget, out int[] rowsWidgets)
        {
            if(maxAppointmentRows <= 1)
            {
                rows_widget = Resource.Layout.widgetMonthWeekView1;
                rowsWidgets = new int[] { Resource.Id.panelRows1 };
            }
            else if(maxAppointmentRows == 2)
            {
                rows_widget = Resource.Layout.widgetMonthWeekView2;
                rowsWidgets = new int[] { Resource.Id.panelRows1, Resource.Id.panelRows2 };
            }
            else if(maxAppointmentRows == 3)
            {
                rows_widget = Resource.Layout.widgetMonthWeekView3;
                rowsWidgets = new int[] { Resource.Id.panelRows1, Resource.Id.panelRows2, Resource.Id.panelRows3 };
            }
            else
            {
                rows_widget = Resource.Layout.widgetMonthWeekView4;
                rowsWidgets = new int[] { Resource.Id.panelRows1, Resource.Id.panelRows2, Resource.Id.panelRows3, Resource.Id.panelRows4 };
            }
        }

        /// <summary>
        /// Estimates how many appointment rows fit in a week. Android reports the widget's
        /// landscape height as the minimum height option and its portrait height as the maximum, so
        /// the height matching the current orientation is used. Example in pixels: a height of 600
        /// minus headers of 50 and 30 leaves 520; five weeks give 104 each; a day header of 24 plus
        /// 1dp (say 3) leaves 77; a minimum appointment height of 20 gives 3 rows. Integer division
        /// drops remainders, and a small widget can give 0 or less.
        /// </summary>
        private int CalculateMaxAppointmentRows(int widgetId, MonthVM monthVM)
        {
            var configurations = manager.GetAppWidgetOptions(widgetId);
            var currentOrientation = Application.Context.Resources.Configuration.Orientation;

            int heightMin = PixelHelper.DipToPixels(configurations.GetInt(AppWidgetManager.OptionAppwidgetMinHeight));
            int heightMax = PixelHelper.DipToPixels(configurations.GetInt(AppWidgetManager.OptionAppwidgetMaxHeight));
            
            int widgetHeight = currentOrientation == Android.Content.Res.Orientation.Landscape ?
                heightMin :
                heightMax;
            // The header and the sub-header (day names) above the weeks take their heights off.
            int widgetHeightMinusHeader = widgetHeight - LayoutManager.WidgetMonthHeaderHeight - LayoutManager.WidgetMonthSubHeaderHeight;

            int weeks = monthVM.Weeks.Count(w => w != null);
            int weekSize = widgetHeightMinusHeader / weeks;

            int remainingWeekSize = weekSize - (LayoutManager.WidgetMonthDayHeaderHeight + PixelHelper.DipToPixels(1));
            int maxAppointmentRows = remainingWeekSize / LayoutManager.WidgetMonthMinAppointmentHeight;

            return maxAppointmentRows;
        }

        /// <summary>
        /// Fills everything above the weeks: the colours, the month name, the seven day names in
        /// the order the month model gives, and the click targets for add, settings, the month
        /// title, and previous and next.
        /// </summary>
        void SetHeaderData(AppDate widgetDate, int widgetId, MonthVM monthVM, RemoteViews updateViews, Android.Graphics.Color backgroundColor, Android.Graphics.Color textColor)
        {
            updateViews.SetInt(Resource.Id.panelHeader, "setBackgroundColor", backgroundColor);
            updateViews.SetInt(Resource.Id.panelSubHeader, "setBackgroundColor", backgroundColor);

            updateViews.SetTextViewText(Resource.Id.txtHeader, monthVM.MonthName);
            updateViews.SetTextColor(Resource.Id.txtHeader, textColor);

            updateViews.SetTextViewText(Resource.Id.txtDayName1, monthVM.WeekHeaderDescription.FirstDayOfWeek);
            updateViews.SetTextViewText(Resource.Id.txtDayName2, monthVM.WeekHeaderDescription.SecondDayOfWeek);
            updateViews.SetTextViewText(Resource.Id.txtDayName3, monthVM.WeekHeaderDescription.ThirdDayOfWeek);
            updateViews.SetTextViewText(Resource.Id.txtDayName4, monthVM.WeekHeaderDescription.FourthDayOfWeek);
            updateViews.SetTextViewText(Resource.Id.txtDayName5, monthVM.WeekHeaderDescription.FifthDayOfWeek);
            updateViews.SetTextViewText(Resource.Id.txtDayName6, monthVM.WeekHeaderDescription.SixthDayOfWeek);
            updateViews.SetTextViewText(Resource.Id.txtDayName7, monthVM.WeekHeaderDescription.SeventhDayOfWeek);

            updateViews.SetTextColor(Resource.Id.txtDayName1, textColor);
            updateViews.SetTextColor(Resource.Id.txtDayName2, textColor);
            updateViews.SetTextColor(Resource.Id.txtDayName3, textColor);
            updateViews.SetTextColor(Resource.Id.txtDayName4, textColor);
            updateViews.SetTextColor(Resource.Id.txtDayName5, textColor);
            updateViews.SetTextColor(Resource.Id.txtDayName6, textColor);
            updateViews.SetTextColor(Resource.Id.txtDayName7, textColor);

            updateViews.SetInt(Resource.Id.btnAdd, "setColorFilter", textColor);
            updateViews.SetInt(Resource.Id.btnSettings, "setColorFilter", textColor);
            updateViews.SetInt(Resource.Id.btnPrevious, "setColorFilter", textColor);
            updateViews.SetInt(Resource.Id.btnNext, "setColorFilter", textColor);

            setPendingIntent(updateViews, Resource.Id.btnAdd, XUri.CreateAddAppointmentUri());
            // Tapping the month title opens the app on monthVM.Date.
            setPendingIntent(updateViews, Resource.Id.txtHeader, XUri.CreateOpenMonthUri(monthVM.Date.ToString()));
            setPendingIntent(updateViews, Resource.Id.btnSettings, XUri.CreateOpenWidgetSettingUri());

            // Previous and next are one month either side of the displayed date, e.g. a widget on
            // March targets February and April; the targets are fixed when the views are built, so
            // they change only after a redraw.
            setNavigatePendingIntent(updateViews, Resource.Id.btnPrevious, widgetDate.AddMonths(-1), widgetId);
            setNavigatePendingIntent(updateViews, Resource.Id.btnNext, widgetDate.AddMonths(1), widgetId);
        }

        /// <summary>
        /// Builds a broadcast back to MonthWidget with action ActionNavigateMonth and a data URI
        /// whose path is the widget id followed by the target date; MonthWidget.OnReceive parses it
        /// in that order. Because intent equality includes the data, each widget and date gets its
        /// own PendingIntent even though all use request code 0.
        /// </summary>
        private void setNavigatePendingIntent(RemoteViews updateViews, int viewId, AppDate newDt, int widgetId)
        {
            var updateIntent = new Intent(Application.Context, typeof(MonthWidget));
            updateIntent.SetAction(MonthWidget.ActionNavigateMonth);

            Android.Net.Uri.Builder builder = new Android.Net.Uri.Builder();
            builder.Path($"{widgetId}");
	        builder.AppendPath(newDt.ToString());
            Android.Net.Uri uri = builder.Build();

            updateIntent.SetData(uri);
            var clickPendingIntent = PendingIntent.GetBroadcast(Application.Context, 0, updateIntent, PendingIntentFlags.Immutable);

            updateViews.SetOnClickPendingIntent(viewId, clickPendingIntent);
        }

        /// <summary>
        /// Sets one day cell: its number plus an overflow count, its colour from the day model, a
        /// tap that opens that day, and the widget background.
        /// </summary>
        private void setDay(RemoteViews weekView, int resourceIdtxtDay, MonthWeekVM weekVM, int maxAppointmentRows, int nr, Android.Graphics.Color backgroundColor)
        {
            string CalculateExtra(int total, int max)
            {
                var extra = total - max;
                if(extra <= 0)
                    return "";
                // E.g. 5 appointments with 3 rows gives +2, so day 14 shows 14+2; with 3 or fewer
                // appointments it shows just 14.
                return $"+{extra}";
            }

            var appointmentCount = weekVM.CalendarItems.TotalAppointments;
            weekView.SetTextViewText(resourceIdtxtDay, $"{weekVM.Days[nr].DayNumber}{CalculateExtra(appointmentCount[nr], maxAppointmentRows)}");
            weekView.SetTextColor(resourceIdtxtDay, weekVM.Days[nr].WidgetDayHeaderTextColor.ToPlatformColor());
            setPendingIntent(weekView, resourceIdtxtDay, XUri.CreateOpenDayUri(weekVM.Days[nr].Day.ToString()));
            weekView.SetInt(resourceIdtxtDay, "setBackgroundColor", backgroundColor);
        }

        /// <summary>
        /// Activity intent with the given app URI as its data, so each tap target carries its own
        /// URI.
        /// </summary>
        private void setPendingIntent(RemoteViews remoteViews, int id, System.Uri xUri)
        {
            var clickIntent = new Intent(Android.App.Application.Context, typeof(MainActivity));
            var uri = xUri.ToPlatformUri();
            clickIntent.SetData(uri);
            var clickPendingIntent = PendingIntent.GetActivity(Android.App.Application.Context, 0, clickIntent, PendingIntentFlags.Immutable);

            remoteViews.SetOnClickPendingIntent(id, clickPendingIntent);
        }

        /// <summary>
        /// Adds each item to the row panel given by its Row. Items whose row is past the last shown
        /// panel are not drawn, and items with no layout (null) are skipped.
        /// </summary>
        void RenderCalendarItems(RemoteViews weekView, int[] rowsWidgets, List<MonthWeekCalendarItemVM> items)
        {
            foreach (var item in items)
            {
                if(item.Row < rowsWidgets.Length)
                {
                    var calendarItemView = CreateCalendarItem(item);
                    if(calendarItemView != null)
                        weekView.AddView(rowsWidgets[item.Row], calendarItemView);
                }
            }
        }

        /// <summary>
        /// Picks the bar layout from the item's start column (0-6) and its length in days. Only
        /// combinations ending within the week are mapped, i.e. StartDay + NumberOfDays at most 7;
        /// e.g. start 2 with 3 days uses widgetCalendarItem_3S_3N_1L. Any other combination leaves
        /// -1, is reported to the global handler, and returns null.
        /// </summary>
        private RemoteViews CreateCalendarItem(MonthWeekCalendarItemVM item)
        {
            int calendarItemLayoutId = -1;

            switch ((int)item.StartDay)
            {
                case 0:
                    switch (item.NumberOfDays)
                    {
                        case 1: calendarItemLayoutId = Resource.Layout.widgetCalendarItem_1S_1N_1L; break;
                        case 2: calendarItemLayoutId = System.Convert.ToInt32(Resource.Layout.widgetCalendarItem_1S_2N_1L); break;
                        case 3: calendarItemLayoutId = System.Convert.ToInt32(Resource.Layout.widgetCalendarItem_1S_3N_1L); break;
                        case 4: calendarItemLayoutId = System.Convert.ToInt32(Resource.Layout.widgetCalendarItem_1S_4N_1L); break;
                        case 5: calendarItemLayoutId = System.Convert.ToInt32(Resource.Layout.widgetCalendarItem_1S_5N_1L); break;
                        case 6: calendarItemLayoutId = System.Convert.ToInt32(Resource.Layout.widgetCalendarItem_1S_6N_1L); break;
                        case 7: calendarItemLayoutId = System.Convert.ToInt32(Resource.Layout.widgetCalendarItem_1S_7N_1L); break;
                    }
                    break;

                case 1:
                    switch (item.NumberOfDays)
                    {
                        case 1: calendarItemLayoutId = Resource.Layout.widgetCalendarItem_2S_1N_1L; break;
                        case 2: calendarItemLayoutId = Resource.Layout.widgetCalendarItem_2S_2N_1L; break;
                        case 3: calendarItemLayoutId = Resource.Layout.widgetCalendarItem_2S_3N_1L; break;
                        case 4: calendarItemLayoutId = Resource.Layout.widgetCalendarItem_2S_4N_1L; break;
                        case 5: calendarItemLayoutId = Resource.Layout.widgetCalendarItem_2S_5N_1L; break;
                        case 6: calendarItemLayoutId = Resource.Layout.widgetCalendarItem_2S_6N_1L; break;
                    }
                    break;

                case 2:
                    switch (item.NumberOfDays)
                    {
                        case 1: calendarItemLayoutId = Resource.Layout.widgetCalendarItem_3S_1N_1L; break;
                        case 2: calendarItemLayoutId = Resource.Layout.widgetCalendarItem_3S_2N_1L; break;
                        case 3: calendarItemLayoutId = Resource.Layout.widgetCalendarItem_3S_3N_1L; break;
                        case 4: calendarItemLayoutId = Resource.Layout.widgetCalendarItem_3S_4N_1L; break;
                        case 5: calendarItemLayoutId = Resource.Layout.widgetCalendarItem_3S_5N_1L; break;
                    }
                    break;

                case 3:
                    switch (item.NumberOfDays)
                    {
                        case 1: calendarItemLayoutId = Resource.Layout.widgetCalendarItem_4S_1N_1L; break;
                        case 2: calendarItemLayoutId = Resource.Layout.widgetCalendarItem_4S_2N_1L; break;
                        case 3: calendarItemLayoutId = Resource.Layout.widgetCalendarItem_4S_3N_1L; break;
                        case 4: calendarItemLayoutId = Resource.Layout.widgetCalendarItem_4S_4N_1L; break;
                    }
                    break;

                case 4:
                    switch (item.NumberOfDays)
                    {
                        case 1: calendarItemLayoutId = Resource.Layout.widgetCalendarItem_5S_1N_1L; break;
                        case 2: calendarItemLayoutId = Resource.Layout.widgetCalendarItem_5S_2N_1L; break;
                        case 3: calendarItemLayoutId = Resource.Layout.widgetCalendarItem_5S_3N_1L; break;
                    }
                    break;

                case 5:
                    switch (item.NumberOfDays)
                    {
                        case 1: calendarItemLayoutId = Resource.Layout.widgetCalendarItem_6S_1N_1L; break;
                        case 2: calendarItemLayoutId = Resource.Layout.widgetCalendarItem_6S_2N_1L; break;                        
                    }
                    break;

                case 6:
                    calendarItemLayoutId = Resource.Layout.widgetCalendarItem_7S_1N_1L;
                    break;
            }

            if(calendarItemLayoutId == -1)
            {
                GlobalExceptionHandler.HandleUnexpectedError($"Unknown month widget appointment size {item.StartDay} {item.NumberOfDays}");
                return null;
            }

            var remoteViews = new Android.Widget.RemoteViews(context.PackageName, calendarItemLayoutId);
            remoteViews.SetTextViewText(Resource.Id.txtCalendarItem, item.Text);
            remoteViews.SetTextColor(Resource.Id.txtCalendarItem, CalendarItemBase.AppointmentTextColor.ToPlatformColor());
            var color = CalendarItemColorHelper.GetColor(item.Color, item.RsvpStatus);
            // The border is tinted with the colour made opaque, and the colour's own alpha is
            // applied separately as image alpha, e.g. A = 128 draws the hue at about half opacity.
            remoteViews.SetInt(Resource.Id.borderCalendarItem, "setColorFilter", color.WithAlpha(255));
            remoteViews.SetInt(Resource.Id.borderCalendarItem, "setImageAlpha", color.A);
            return remoteViews;
        }
    }
}
