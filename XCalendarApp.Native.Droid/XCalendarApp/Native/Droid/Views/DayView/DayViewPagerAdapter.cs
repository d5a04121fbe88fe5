/*
 * Day-view adapter: the base class does binding and recycling, and this subclass only builds a new
 * DayView whenever no released view is waiting for reuse.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;
using XCalendarApp.Native.Droid.Views.ContentView;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Views.DayView;

namespace XCalendarApp.Native.Droid.Views.DayView;

public class DayViewPagerAdapter : ContentViewPagerAdapterBase<DaysVM, DayVM, DayView>
{
  public DayViewPagerAdapter(Context context, DaysVM daysVM) : base(context, daysVM)
  {
  }

  protected override DayView CreateView(Context context)
  {
    return new DayView(context);
  }
}
