/*
 * Feeds a ViewPager from a pages view model. InstantiateItem reuses a page view from a recycle
 * stack, or builds one through the subclass's CreateView. It then adds the view to the container
 * and binds it to the view model page for that position. DestroyItem reverses these steps: it
 * removes and unbinds the view, asks the pages view model to drop the page, and pushes the view
 * back for reuse. Page views implement IContentPageView so the adapter can bind and unbind them
 * without knowing their concrete type.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;
using BraneLin.Apps.Common.Diagnostics;
using System;
using System.Collections.Generic;
using BraneLin.Apps.Common.ExceptionHandling;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Views.ContentView;

namespace XCalendarApp.Native.Droid.Views.ContentView
{
  public interface IContentPageView<P> where P : ContentViewPageBase
  {
    P PageVM { get; }


    void Bind(P page);
    void Unbind();
  }

  public abstract class ContentViewPagerAdapterBase<C,P,V> : PagerAdapter where C: ContentViewPagesBase<P> where P : ContentViewPageBase where V : View, IContentPageView<P>
  {
    /// <summary>
    /// DestroyItem leaves released views here so InstantiateItem can reuse them instead of building
    /// new ones; the most recently released view is reused first.
    /// </summary>
    private Stack<V> mRecycledViewsList = new Stack<V>();
    private Context mContext;
    private C pagesVM;

    public ContentViewPagerAdapterBase(Context context, C pagesVM)
    {
      mContext = context; 
      this.pagesVM = pagesVM;
    }

    public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
    {
      using (new DebugTimer("DayViewPagerAdapter.InstantiateItem: " + position))
      {
        V page;

        if (mRecycledViewsList.Count > 0)
        {
          page = mRecycledViewsList.Pop();
        }
        else
        {
          page = CreateView(mContext); 
        }

        container.AddView(page);

        // A recycled view still holds its old page until this call rebinds it to the page for the
        // new position.
        page.Bind(pagesVM.GetPage(position));

        // The view itself is returned as the page object, which is why IsViewFromObject can
        // compare by reference.
        return page;
      }
    }

    public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
    {
      try
      {
        V page = (V) @object;
        container.RemoveView(page);
        // PageVM is read after Unbind, so an implementation's Unbind must leave PageVM set for
        // DestroyPage to receive the right page; DayView's Unbind does.
        page.Unbind();

        P viewModel = page.PageVM;
        pagesVM.DestroyPage(viewModel);

        // The view is recycled only when every earlier step succeeds; if one throws, the view is
        // not pushed back.
        mRecycledViewsList.Push(page);
      }
      catch (Exception e)
      {
        GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
      }
    }

    public override int Count => pagesVM.GetPageCount();

    public override bool IsViewFromObject(View view, Java.Lang.Object @object) => view == @object;

    protected abstract V CreateView(Context context);
  }
}
