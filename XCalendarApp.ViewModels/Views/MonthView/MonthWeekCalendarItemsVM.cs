/*
 * Bindable per-week item data: the positioned items and a per-day count, both replaced wholesale
 * by MonthsVM.UpdateCalendarItems.
 */
using System.Collections.Generic;
using PrideTia.Apps.ViewModels.Common;

namespace XCalendarApp.ViewModels.Views.MonthView;

public class MonthWeekCalendarItemsVM : BindableBase
{
    /// <summary>
    /// One count per weekday column, all zero until the location calculator's result replaces the
    /// array.
    /// </summary>
    private int[] mTotalAppointments = new int[7];
    public int[] TotalAppointments
    {
        get { return mTotalAppointments; }
        set { SetProperty(ref mTotalAppointments, value); }
    }

    public List<MonthWeekCalendarItemVM> items = new();
    public List<MonthWeekCalendarItemVM> Items
    {
        get { return items; }
        set { SetProperty(ref items, value); }
    }
}
