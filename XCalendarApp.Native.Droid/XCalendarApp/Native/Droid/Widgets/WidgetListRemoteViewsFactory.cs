/*
 * Android RemoteViewsService that gives the list widget a new WidgetListRemoteView factory on each
 * request. It is not exported, and binding requires BIND_REMOTEVIEWS.
 */
using Android.Appwidget;
using Android.Content;
using Android.Widget;
using System;
using Android.Content.PM;
using BraneLin.Apps.Common.ExceptionHandling;

namespace XCalendarApp.Native.Droid.Widgets
{
    [Android.App.Service(Permission = "android.permission.BIND_REMOTEVIEWS", Exported = false)]
    public class WidgetListRemoteViewsFactory : RemoteViewsService
    {
        public override IRemoteViewsFactory OnGetViewFactory(Intent intent)
        {
            // App startup runs before the factory is created.
            DroidAppLifeCycleController.Instance.OnStartup("WidgetListRemoteViewsFactory.OnGetViewFactory");

            try
            {
                // The factory gets the application context rather than the service.
                return new WidgetListRemoteView(ApplicationContext);
            }
            catch (Exception ex)
            {
                // The error is reported and then rethrown, so the caller still sees the failure.
                GlobalExceptionHandler.HandleUnexpectedError(ex);
                throw;
            }
        }
    }
}
