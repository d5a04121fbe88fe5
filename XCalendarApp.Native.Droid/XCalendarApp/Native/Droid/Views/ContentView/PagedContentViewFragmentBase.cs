/*
 * Hosts a ViewPager of content pages for a pages view model. OnCreateView inflates the pager,
 * installs the subclass's adapter and opens at the page for the view model's initial date. After
 * that, every page selection is reported back to the view model as a position. In the other
 * direction, a scroll-to-date request from the view model becomes a page position and an animated
 * pager move. That handler is subscribed in the constructor but uses the pager, which exists only
 * after OnCreateView.
 */
using System;
using Android.OS;
using Android.Views;
using AndroidX.ViewPager.Widget;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Views.ContentView;
using Activity = Android.App.Activity;
using ViewGroup = Android.Views.ViewGroup;
using BraneLin.Apps.Common.ExceptionHandling;

namespace XCalendarApp.Native.Droid.Views.ContentView;

public abstract class PagedContentViewFragmentBase<C,P,A,V> : ContentViewFragmentBase<C>, ViewPager.IOnPageChangeListener 
  where C : ContentViewPagesBase<P> 
  where P : ContentViewPageBase
  where A : ContentViewPagerAdapterBase<C,P,V>
  where V : View, IContentPageView<P>
{
  private ViewPager pager;
  private A pagerAdapter;

  public PagedContentViewFragmentBase(C pagesVM) : base(pagesVM)
  {
    pagesVM.ScrollToDateRequested += PagesVM_NavigateToDateRequested;
  }

  public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
  {
    try
    {
      View view = inflater.Inflate(Resource.Layout.view_pager, container, false);

      pager = view.FindViewById<ViewPager>(Resource.Id.dvf_page);

      pagerAdapter = CreateAdapter(Activity, ViewModel);
      pager.Adapter = pagerAdapter;

      // The start page is set before the listener is added, so this first placement does not call
      // OnCurrentPositionChangedCommand.
      pager.CurrentItem = ViewModel.GetPagePosition(ViewModel.InitialDate);

      pager.AddOnPageChangeListener(this);

      return view;
    }
    catch (Exception ex)
    {
      GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
      return null;
    }
  }

  private void PagesVM_NavigateToDateRequested(AppDate newDate)
  {
    int newPosition = ViewModel.GetPagePosition(newDate);
    // Passing true animates the move; if the position changes, OnPageSelected then reports it to
    // the view model.
    pager.SetCurrentItem(newPosition, true);
  }

  protected abstract A CreateAdapter(Activity activity, C viewModel);

  /// <summary>
  /// Only page selection matters here; scroll state and offsets are ignored.
  /// </summary>
  public void OnPageScrollStateChanged(int state) { }

  public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }

  public void OnPageSelected(int position)
  {
    try
    {
      ViewModel.OnCurrentPositionChangedCommand(position);
    }
    catch (Exception ex)
    {
      GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
    }
  }
}
