/*
 * Supplies the day-view pager: DaysVM provides the pages, DayVM is each page and DayView displays
 * it, with DayViewPagerAdapter as the adapter the base class installs in OnCreateView.
 */
using Android.App;
using Android.Views;
using XCalendarApp.Native.Droid.Views.ContentView;
using XCalendarApp.ViewModels.Views.DayView;
using ViewGroup = Android.Views.ViewGroup;

namespace XCalendarApp.Native.Droid.Views.DayView;

public class DayViewFragment : PagedContentViewFragmentBase<DaysVM, DayVM, DayViewPagerAdapter, DayView>
{
  public DayViewFragment(DaysVM daysVM) : base(daysVM)
  {
	}

	protected override DayViewPagerAdapter CreateAdapter(Activity activity, DaysVM viewModel)
	{
    return new DayViewPagerAdapter(Activity, ViewModel);
	}
}
