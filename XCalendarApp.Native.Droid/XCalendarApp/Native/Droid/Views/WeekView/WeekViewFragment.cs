/*
 * Shows the week views in a paged fragment whose pager adapter, built over a WeeksVM, creates one
 * WeekView per page.
 */
using Android.App;
using Android.Views;
using XCalendarApp.Native.Droid.Views.ContentView;
using XCalendarApp.ViewModels.Views.WeekView;

namespace XCalendarApp.Native.Droid.Views.WeekView {
    public class WeekViewFragment : PagedContentViewFragmentBase<WeeksVM, WeekVM, WeekViewFragment.WeekViewPagerAdapter, WeekView> {
        public WeekViewFragment(WeeksVM weekVM) : base(weekVM) {
        }

        protected override WeekViewPagerAdapter CreateAdapter(Activity activity, WeeksVM viewModel) {
            // Uses the fragment's own Activity and ViewModel properties; the method's parameters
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
