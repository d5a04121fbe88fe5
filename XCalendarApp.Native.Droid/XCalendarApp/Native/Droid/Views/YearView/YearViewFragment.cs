/*
 * Pages through years. The paged base class receives the YearsVM, and this fragment supplies the
 * adapter type, which makes one YearView per page.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.ContentView;
using Android.Graphics;
using Android.Content;
using XCalendarApp.ViewModels.Views.YearView;
using YearViewNative = XCalendarApp.Native.Droid.Views.YearView.YearView;

namespace XCalendarApp.Native.Droid.Views.YearView
{
    public class YearViewFragment : PagedContentViewFragmentBase<YearsVM, YearVM, YearViewFragment.YearViewPagerAdapter, YearViewNative>
    {
        public YearViewFragment(YearsVM yearsVM) : base(yearsVM)
        {
        }

        /// <summary>
        /// The activity and viewModel parameters are not used. The adapter gets the fragment's own
        /// Activity and ViewModel instead.
        /// </summary>
        protected override YearViewPagerAdapter CreateAdapter(Android.App.Activity activity, YearsVM viewModel)
        {
            return new YearViewPagerAdapter(this.Activity, this.ViewModel);
        }

        public class YearViewPagerAdapter : ContentViewPagerAdapterBase<YearsVM, YearVM, YearViewNative>
        {
            public YearViewPagerAdapter(Context context, YearsVM yearsVM) : base(context, yearsVM)
            {
            }

            /// <summary>
            /// Each call creates a new YearView through its context-only constructor, which
            /// inflates the layout and month grid right away.
            /// </summary>
            protected override YearView CreateView(Context context)
            {
                return new YearView(context);
            }
        }
    }
}
