/*
 * Supplies the month pager with ListMonthViewMonth pages, leaving everything except page creation
 * to the generic base, which receives the context and the months view model.
 */
using Android.Content;
using Android.Runtime;
using XCalendarApp.ViewModels.Views.ListView.Months;
using XCalendarApp.Native.Droid.Views.ContentView;

namespace XCalendarApp.Native.Droid.Views.ListV
{
    public class ListMonthViewPagerAdapter : ContentViewPagerAdapterBase<ListMonthsVM, ListMonthVM, ListMonthViewMonth>
    {
        public ListMonthViewPagerAdapter(Context context, ListMonthsVM monthsVM) : base(context, monthsVM)
        {
        }

        protected override ListMonthViewMonth CreateView(Context context)
        {
            return new ListMonthViewMonth(context);
        }
    }
}
