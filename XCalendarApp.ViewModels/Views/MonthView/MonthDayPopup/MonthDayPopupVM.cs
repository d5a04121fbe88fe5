/*
 * Dialog view model listing the calendar items of a single day. It queries the day's items through
 * the mediator, clips each to the day's bounds and builds rows with a time range and location. The
 * list is rebuilt whenever the shared model reports an update or the excluded categories change.
 * The commands close the popup and then either start a new appointment at noon or open the day
 * view. Dispose removes the two model subscriptions made in the constructor.
 */
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using NeoSmart.Unicode;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Dialogs;
using static PrideTia.Apps.ViewModels.VMBase;
using System;
using System.Collections.Generic;
using System.Linq;
using BraneLin.Apps.Common.Drawing;
using XCalendarApp.Common;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Model.Updates;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.ViewModels.Colors;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Extensions;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.ViewModels.Themes;

namespace XCalendarApp.ViewModels.Views.MonthView.MonthDayPopup;

public class MonthDayPopupVM : DialogVMBase
{
    public AppDate Date { get; private set; }

    public List<MonthDayCalendarItemVM> CalendarItems
    {
        get { return calendarItems; }
        set { SetProperty(ref calendarItems, value); }
    }
    public List<MonthDayCalendarItemVM> calendarItems = new List<MonthDayCalendarItemVM>();
    protected IModel mModel;

    public MonthDayPopupVM(AppDate date)
    {
        Date = date;
        // Day name and day of month, upper-cased; TitleColor shows it in the signal color when the
        // date is today.
        Title = date.ToString("dddd d").ToUpper();
        mModel = XDependencyService.Get<IModel>();
        // Both subscriptions belong to the shared model; Dispose removes them when the popup closes.
        mModel.ModelUpdated += new EventHandler<ModelUpdateEventArgs>(mModel_ModelUpdated);
        mModel.ViewSettings.ExcludedCategories.CollectionChanged += ViewedCalendarTypes_CollectionChanged;
        UpdateCalendarItems();
    }

    public Color TitleColor
    {
        get
        {
            return IsToday ? ThemeController.Instance.SignalColor : ThemeController.XColorDark;
        }
    }

    public bool IsToday
    {
        get
        {
            return Date == AppDate.Today;
        }
    }

    public void OnAddCommand()
    {
        // The popup is closed before the new-appointment editor opens; the new item starts at
        // 12:00 on the popup's date.
        CloseDialog();
        CalendarItemVMBuilder builder = new();
        builder.ShowNewAppointment(false, Date.ToAppDateTime().AddHours(12));
    }

    public void OnGotoDayCommand()
    {
        CloseDialog();
        MainVM.Instance.NavigateToView(ContentViewType.Day, Date);
    }

    void mModel_ModelUpdated(object sender, ModelUpdateEventArgs e)
    {
        UpdateCalendarItems();
    }

    void ViewedCalendarTypes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        UpdateCalendarItems();
    }

    void UpdateCalendarItems()
    {
        try
        {
            UpdateDays();
        }
        catch (Exception ex)
        {
            // Failures while rebuilding go to the fatal handler, both during construction and on
            // model events.
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }

    void UpdateDays()
    {
        // The range runs from the popup date up to the start of the next day.
        this.CalendarItems = BuildCalendarItems(this.Date, this.Date.AddDays(1));
    }

    List<MonthDayCalendarItemVM> BuildCalendarItems(AppDate dtStart, AppDate dtEnd)
    {
        var query = new CalendarItemsByDateRangeQuery(dtStart, dtEnd);

        // Items are ordered by start; among items with the same start, the one ending later comes
        // first.
        var items = Mediator.Send<CalendarItemsByDateRangeQuery, List<ICalendarItem>>(query)
            .OrderBy(a => a.AppStartDateTime)
            .ThenByDescending(a => a.AppEndDateTime)
            .ToList();

        var calendarItems = new List<MonthDayCalendarItemVM>();
        foreach (var modelVM in items)
        {
            AppDateTime dtAppointmentStart = modelVM.AppStartDateTime;
            AppDateTime dtAppointmentEnd = modelVM.AppEndDateTime;

            // Items starting before the day or ending after it are clipped to the day, so the time
            // range shown covers only this day's part.
            if (dtAppointmentStart < dtStart)
            {
                dtAppointmentStart = dtStart.ToAppDateTime();
            }
            if (dtAppointmentEnd > dtEnd)
            {
                dtAppointmentEnd = dtEnd.ToAppDateTime();
            }

            MonthDayCalendarItemVM calendarItem = new()
            {
                UniqueModelID = modelVM.UniqueModelID,
                Text = modelVM.Subject,
                TimeAndLocation = modelVM.Location,
                Color = CategoryColors.GetColor(modelVM.CategoryID),
                RsvpStatus = modelVM.RsvpStatus
            };

            // A clipped span of exactly 24 hours, such as an item running from the previous
            // evening to the next morning, keeps the location alone; anything shorter gets its
            // start and end times put in front of the location.
            if ((dtAppointmentEnd - dtAppointmentStart).TotalSeconds != 86400) //Not all day
            {
                calendarItem.TimeAndLocation = $"{dtAppointmentStart.ToTimeFormatH()} - {dtAppointmentEnd.ToTimeFormatH()} {modelVM.Location}";
            }
            calendarItems.Add(calendarItem);
        }

        // Marks the first and last rows so the view can style the ends of the list; with a single
        // item, that row gets both flags.
        foreach (MonthDayCalendarItemVM item in calendarItems)
        {
            if (item == calendarItems.First())
                item.First = true;
            if (item == calendarItems.Last())
                item.Last = true;
        }

        return calendarItems;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            // These removals must match the subscriptions made in the constructor, or the shared
            // model keeps calling this popup after it has closed.
            mModel.ModelUpdated -= mModel_ModelUpdated;
            mModel.ViewSettings.ExcludedCategories.CollectionChanged -= ViewedCalendarTypes_CollectionChanged;
        }
        base.Dispose(disposing);
    }
}
