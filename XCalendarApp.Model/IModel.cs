/*
 * Read-side contract of the calendar model. It raises ModelUpdated with update details as well as
 * property changes, and it reports whether a sync is running. It returns calendar items for an
 * app-date or UTC span, either in short form or with explicit view settings and a widget filter.
 * It also searches items, serves unanswered and declined invites with a count of the unanswered
 * ones, and reports the expanded range.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.Model.InvitesData;
using XCalendarApp.Model.Settings;
using XCalendarApp.Model.Updates;

namespace XCalendarApp.Model
{
    public interface IModel : INotifyPropertyChanged
    {
        event EventHandler<ModelUpdateEventArgs> ModelUpdated;

        ViewSettings ViewSettings { get; }

        bool IsSyncing { get; }

        /// <summary>
        /// Raised after IsSyncing has changed.
        /// </summary>
        event EventHandler SyncStatusChanged;

        List<ICalendarItem> GetCalendarItems(AppDate dayStartDate, AppDate dayEndDate);
        List<ICalendarItem> GetCalendarItems(UtcDateTime dayStartDate, UtcDateTime dayEndDate);
        List<ICalendarItem> GetCalendarItems(AppDate dayStartDate, AppDate dayEndDate,
                                     ViewSettings viewSettings, bool widgetFilter);
        List<ICalendarItem> GetCalendarItems(UtcDateTime dayStartDate, UtcDateTime dayEndDate,
                                    ViewSettings viewSettings, bool widgetFilter);
        List<ICalendarItem> SearchCalendarItems(string searchText, bool future, int maxResults);
        int GetInvitesUnansweredCount();
        List<IInviteData> GetInvitesUnanswered();
        List<IInviteData> GetInvitesDeclined();
        IExpansionRange GetExpandedRange();
    }

    /// <summary>
    /// Reasons a sync can be started, ranging from app startup and user actions to background
    /// triggers and widget refreshes.
    /// </summary>
    public enum SyncReason
    {
        Startup,
        UserAction,
        UserRefresh,
        BackgroundInterval,
        BackgroundNotification,
        UserTaskAddUpdateDelete,
        /// <summary>
        /// Refreshes the calendar data a widget shows; the calendar list, contacts and
        /// subscriptions are left for other syncs.
        /// </summary>
        WidgetRefresh,
    }
}
