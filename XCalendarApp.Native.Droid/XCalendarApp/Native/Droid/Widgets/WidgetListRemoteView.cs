using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Droid.Extensions;
using System;
using System.Collections.Generic;
using XCalendarApp.Model.Data;
using XCalendarApp.Native.Droid.Views;
using XCalendarApp.ViewModels.Widgets;
using PrideTia.Apps.Common;
using BraneLin.Apps.UI.Droid.Util;

namespace XCalendarApp.Native.Droid.Widgets
{
    /// <summary>
    /// Uses newer RemoteViewsService
    /// </summary>
    public class WidgetListRemoteView : Java.Lang.Object, RemoteViewsService.IRemoteViewsFactory
    {
        /// <summary>
        /// Application context supplied by the service; used only to build RemoteViews for this
        /// package.
        /// </summary>
        Context context;
        /// <summary>
        /// Starts empty, so Count is 0 until the first OnDataSetChanged fills it.
        /// </summary>
        List<AgendaWidgetLineVM> listItemList = new();

        public WidgetListRemoteView(Context contextNew)
        {
            context = contextNew;
        }

        public int Count => listItemList.Count;

        /// <summary>
        /// Ids are just positions, which matches HasStableIds returning false.
        /// </summary>
        public long GetItemId(int position)
        {
            return position;
        }

        /// <summary>
        /// Position must be below Count. On any failure the error is reported and the view,
        /// possibly still null, is returned.
        /// </summary>
        public RemoteViews GetViewAt(int position)
        {
            RemoteViews view = null;
            try
            {

                var textColor = WidgetSettings.Instance.GetTextXColor().ToPlatformColor();


                view = new RemoteViews(context.PackageName, Resource.Layout.widget_lines_list_item);

                var line = listItemList[position];

                view.SetTextViewText(Resource.Id.txtDay, line.Day);
                view.SetTextColor(Resource.Id.txtDay, textColor);

                // Lines without a time, such as all-day entries, collapse the time field instead
                // of leaving an empty gap.
                view.SetViewVisibility(Resource.Id.txtTime, string.IsNullOrEmpty(line.Time) ? ViewStates.Gone : ViewStates.Visible);
                view.SetTextViewText(Resource.Id.txtTime, line.Time);

                view.SetTextViewText(Resource.Id.txtSubject, line.Subject);

#pragma warning disable CS0618 // Type or member is obsolete
                // Separator shown only on the first line of each day.
                view.SetViewVisibility(Resource.Id.line_new_day, line.IsNewDay ? ViewStates.Visible : ViewStates.Gone);

                // The tint is applied fully opaque, and the color's own alpha goes into the image
                // alpha. A tentative event (alpha 128) therefore draws its icon at half opacity
                // rather than as a blended tint.
                var iconColor = CalendarItemColorHelper.GetColor(line.Color, line.RsvpStatus);
                view.SetInt(Resource.Id.line_icon, "setColorFilter", (int)iconColor.WithAlpha(255));
                view.SetInt(Resource.Id.line_icon, "setImageAlpha", (int)(iconColor.A));

                var textColorAuto = AgendaWidgetLineVM.AppointmentTextColor.ToPlatformColor();
                view.SetTextColor(Resource.Id.txtTime, textColorAuto);
                view.SetTextColor(Resource.Id.txtSubject, textColorAuto);
#pragma warning restore CS0618 // Type or member is obsolete

                // Only the data URI is set here. On tap, Android merges it into the pending-intent
                // template set on the list, so each line opens its own appointment.
                var intent = GenerateFillIntent(line);
                view.SetOnClickFillInIntent(Resource.Id.line_view, intent);
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
            return view;
        }

        /// <summary>
        /// Carries the appointment's UniqueModelID as an open-appointment URI, which the app
        /// resolves when launched.
        /// </summary>
        static Intent GenerateFillIntent(AgendaWidgetLineVM listItem)
        {
            var appointmentIntent = new Intent();

            var openUri = PrideTia.Apps.Common.XUri.CreateOpenAppointmentUri(listItem.UniqueModelID.ToString())
                .ToPlatformUri();
            appointmentIntent.SetData(uri: openUri);

            return appointmentIntent;
        }

        /// <summary>
        /// Return custom loading view if available.
        /// </summary>
        /// <example>
        /// In order to maintain the default loading view behavior. Do not override this or return null.
        /// <![CDATA[
        /// public RemoteViews LoadingView => null 
        /// ]]>
        /// </example>

        public RemoteViews LoadingView
        {
            get { return null; }//default view is used
        }

        /// <summary>
        /// This allows for the use of multiple item view types. This method will only ever be called
        /// if GetViewTypeAt(int) returns values > 1. Otherwise the default value of 0 will be used for the single view type.
        /// </summary>
        /// <example>
        /// <code>
        /// Since no override has been explicitly defined, the following is equivalent to what will be used.
        /// <![CDATA[
        /// public int ViewTypeCount => 1;
        /// ]]>
        /// </code>
        /// </example>
        public int ViewTypeCount
        {
            get { return 1; }
        }

        /// <summary>
        /// This refers to the air in each individual list item and how it behaves when the data set changes
        /// </summary>
        /// <example>
        /// Typically this will always return false unless there are item id's associated with individual air in your homogenous data set.
        /// <![CDATA[
        /// public bool HasStableIds => false;
        /// ]]>
        /// </example>
        public bool HasStableIds
        {
            get { return false; }
        }

        /// <summary>
        /// The widget host can bind this factory without any app screen running, so app startup
        /// runs here first.
        /// </summary>
        public void OnCreate()
        {
            DroidAppLifeCycleController.Instance.OnStartup("WidgetListRemoteView.OnCreate");
        }

        /// <summary>
        /// Replaces the whole list in one assignment. If loading throws, the previous list stays in
        /// place and the widget keeps its old lines.
        /// </summary>
        public void OnDataSetChanged()
        {
            try
            {
                listItemList = new AgendaWidgetVM().GetLines();

            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
        }

        public void OnDestroy()
        {
        }
    }
}
