/*
 * Pages through weeks with the tile-style week view: the fragment creates a pager adapter over a
 * WeeksVM, and the adapter builds one tile-style WeekView for each page.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using XCalendarApp.Native.Droid.Views.ContentView;
using XCalendarApp.ViewModels.Views.DayView;
using XCalendarApp.ViewModels.Views.WeekView2;

namespace XCalendarApp.Native.Droid.Views.WeekView2 {
    public class WeekViewFragment : PagedContentViewFragmentBase<WeeksVM, WeekVM, WeekViewFragment.WeekViewPagerAdapter, WeekView> {
        public WeekViewFragment(WeeksVM weekVM) : base(weekVM) {
        }

        protected override WeekViewPagerAdapter CreateAdapter(Activity activity, WeeksVM viewModel) {
            // Built from the fragment's Activity and ViewModel properties; the method's arguments
            // are not read.
            return new WeekViewPagerAdapter(base.Activity, this.ViewModel);
        }

        public class WeekViewPagerAdapter : ContentViewPagerAdapterBase<WeeksVM, WeekVM, WeekView> {
            public WeekViewPagerAdapter(Android.Content.Context context, WeeksVM weeksVM) : base(context, weeksVM) { }

            protected override WeekView CreateView(Android.Content.Context context) {
                return new WeekView(context);
            }
        }
    }
}
