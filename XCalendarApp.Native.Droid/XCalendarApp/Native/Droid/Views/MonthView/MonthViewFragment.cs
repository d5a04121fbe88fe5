/*
 * Month view screen: the paged content base class does the paging work, and this subclass only
 * supplies the pager adapter that turns the months view model into month pages.
 */
using Android.OS;
using Android.Views;
using Controls;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.ContentView;
using XCalendarApp.ViewModels.Views.MonthView;

namespace XCalendarApp.Native.Droid.Views.MonthView
{
    /// <summary>
    /// Month View.
    /// </summary>
    public class MonthViewFragment : PagedContentViewFragmentBase<MonthsVM, MonthVM, MonthViewPagerAdapter, MonthViewMonth>
    {
        #region Construction

        public MonthViewFragment(MonthsVM monthsVM) : base(monthsVM)
        {
        }

        #endregion

        #region Views / Bind Data

        protected override MonthViewPagerAdapter CreateAdapter(Android.App.Activity activity, MonthsVM viewModel)
        {
            // The adapter is built from the fragment's own Activity and ViewModel properties, not
            // from the two parameters passed in.
            return new MonthViewPagerAdapter(this.Activity, this.ViewModel);
        }

        #endregion
    }
}
