/*
 * Supplies month pages to the shared content pager base for a MonthsVM. The only override creates
 * the per-page view, a MonthViewMonth.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using XCalendarApp.Native.Droid.Views.ContentView;
using XCalendarApp.ViewModels.Views.MonthView;

namespace XCalendarApp.Native.Droid.Views.MonthView
{
    public class MonthViewPagerAdapter : ContentViewPagerAdapterBase<MonthsVM, MonthVM, MonthViewMonth>
    {
        public MonthViewPagerAdapter(Context context, MonthsVM monthsVM) : base(context, monthsVM)
        {
        }

        /// <summary>
        /// Returns a new month grid that holds no view model until Bind is called on it.
        /// </summary>
        protected override MonthViewMonth CreateView(Context context)
        {
            return new MonthViewMonth(context);
        }
    }
}
