/*
 * Hosts the list screen: a ViewPager of month grids and a RecyclerView of calendar items, laid out
 * in an adaptive grid. In portrait the grid stacks the pager above the list; in landscape it
 * places them side by side. Page selection and list scrolling are reported back to the ListVM as
 * commands. The view model's scroll-request events and its CalendarItems change notification move
 * the pager and reposition or refresh the list. CalendarItemAdapter inflates list_day_item rows
 * into CalendarItemViewHolder, which rounds corners so that a day's items read as one block.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Common.Timezones;
using XCalendarApp.ViewModels.Views.ListView.Months;
using XCalendarApp.ViewModels.Views.ListView;
using XCalendarApp.ViewModels.Common;
using BraneLin.Apps.Common.ExceptionHandling;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.Main;
using PrideTia.Apps.Native.Droid.Util;
using AndroidX.ViewPager.Widget;
using Controls;
using PrideTia.Apps.ViewModels.Common;
using BraneLin.Apps.UI.Droid.Util;
using Android.Runtime;
using AndroidX.RecyclerView.Widget;
using Android.Graphics.Drawables;

namespace XCalendarApp.Native.Droid.Views.ListV
{
    public class ListViewFragment : ContentViewFragmentBase<ListVM>, ViewPager.IOnPageChangeListener
    {
        private ViewPager pager;
        private ListMonthViewPagerAdapter pagerAdapter;
        private RecyclerView recyclerList;
        private RecyclerScrollListener scrollListener;
        private LinearLayoutManager layoutManager;
        private CalendarItemAdapter recyclerAdapter;

        /// <summary>
        /// These 1dp margins leave a thin seam next to the chrome strip and the pager: a bottom
        /// seam in portrait and a right seam in landscape.
        /// </summary>
        private static readonly ViewMargin BottomMargin = new() { Bottom = LayoutManager.Size1dp };
        private static readonly ViewMargin RightMargin = new() { Right = LayoutManager.Size1dp };
        /// <summary>
        /// In landscape the list starts this far down, which equals the month grid's title row plus
        /// its half-height spacer row, so the list lines up with the weekday header row.
        /// </summary>
        private static readonly ViewMargin TopMargin = new() { Top = LayoutManager.TitleHeight + LayoutManager.SubtitleHeight / 2 };

        private static ColumnDefinition[] ListViewPortraitColumnDefintions = new ColumnDefinition[]
        {
            new ColumnDefinition() { Width = ColumnDefinition.Star },
        };

        /// <summary>
        /// Portrait rows: the pager, then a thin strip (5dp or 15dp) filled by chromeEntire, then
        /// the list in the remaining height.
        /// </summary>
        private static RowDefinition[] ListViewPortraitRowDefintions = new RowDefinition[]
        {
            new RowDefinition() { Height = PixelHelper.DipToPixels(LayoutManager.IsLargeDevice ? 300 : 240) },
            new RowDefinition() { Height = PixelHelper.DipToPixels(LayoutManager.IsLargeDevice ? 15 : 5) },
            new RowDefinition() { Height = RowDefinition.Star },
        };

        /// <summary>
        /// Landscape: a fixed-width left column holds the pager and the chrome strip below it, and
        /// the star column holds the list, which spans both rows.
        /// </summary>
        private static ColumnDefinition[] ListViewLandscapeColumnDefintions = new ColumnDefinition[]
        {
            new ColumnDefinition() { Width = PixelHelper.DipToPixels(LayoutManager.IsLargeDevice ? 350 : 250) },
            new ColumnDefinition() { Width = ColumnDefinition.Star },
        };

        private static RowDefinition[] ListViewLandscapeRowDefintions = new RowDefinition[]
        {
            new RowDefinition() { Height = PixelHelper.DipToPixels(LayoutManager.IsLargeDevice ? 350 : 270) },
            new RowDefinition() { Height = RowDefinition.Star },
        };

        public ListViewFragment(ListVM listVM) : base(listVM)
        {
        }

        /// <summary>
        /// Any exception is passed to the fatal handler, and the method then returns null instead
        /// of a layout.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Android.OS.Bundle savedInstanceState)
        {
            try
            {
                FragmentActivity activity = this.Activity;
                CustomAdaptiveGridLayout.Definition portraitDef = new() { ColumnDefinitions = ListViewPortraitColumnDefintions, RowDefinitions = ListViewPortraitRowDefintions };
                CustomAdaptiveGridLayout.Definition landscapeDef = new() { ColumnDefinitions = ListViewLandscapeColumnDefintions, RowDefinitions = ListViewLandscapeRowDefintions };
                CustomAdaptiveGridLayout layout = new(activity, portraitDef, landscapeDef);

                OnCreateViewMonths(layout);
                OnCreateViewList(layout);

                View chromeEntire = new(this.Activity);
                chromeEntire.SetBackgroundColor(ListVM.ChromeTransparentBackgroundColor.ToPlatformColor());
                layout.AddViewInGrid(chromeEntire, new CustomAdaptiveGridLayout.AdaptivePositions()
                {
                    Portrait = new CustomAdaptiveGridLayout.AdaptivePosition(1, 0, 1, 1, marginDef: BottomMargin),
                    Landscape = new CustomAdaptiveGridLayout.AdaptivePosition(1, 0, 1, 1, marginDef: RightMargin),
                });

                return layout;
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                return default;
            }
        }

        /// <summary>
        /// The handler subscribed here uses the pager, so it depends on the pager being created in
        /// this same method.
        /// </summary>
        private void OnCreateViewMonths(CustomAdaptiveGridLayout layout)
        {
            ViewModel.ScrollMonthToDateRequested += ViewModel_ScrollMonthToDateRequested;

            pager = new ViewPager(Activity);
            layout.AddViewInGrid(pager, new CustomAdaptiveGridLayout.AdaptivePositions()
            {
                Portrait = new CustomAdaptiveGridLayout.AdaptivePosition(0, 0, 1, 1, null),
                Landscape = new CustomAdaptiveGridLayout.AdaptivePosition(0, 0, 1, 1, marginDef: RightMargin),
            });
            pagerAdapter = new ListMonthViewPagerAdapter(Activity, ViewModel.Months);
            pager.Adapter = pagerAdapter;
            // The start page is set before this fragment is added as a page-change listener, so
            // positioning the pager at the current date does not trigger OnPageSelected.
            pager.CurrentItem = ViewModel.Months.GetPagePosition(ViewModel.CurrentDate);

            pager.AddOnPageChangeListener(this);
        }

        /// <summary>
        /// Scrolls with animation only when the target page differs. The page change then reaches
        /// OnPageSelected, which reports the new position back to the view model.
        /// </summary>
        private void ViewModel_ScrollMonthToDateRequested(AppDate newDate)
        {
            int newPosition = ViewModel.Months.GetPagePosition(newDate);
            if (pager.CurrentItem != newPosition)
            {
                pager.SetCurrentItem(newPosition, true);
            }
        }

        public void OnPageScrollStateChanged(int state)
        {
        }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        /// <summary>
        /// Forwards the newly selected page index to the months view model; a failure is treated as
        /// fatal.
        /// </summary>
        public void OnPageSelected(int position)
        {
            try
            {
                ViewModel.Months.OnCurrentPositionChangedCommand(position);
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void OnCreateViewList(CustomAdaptiveGridLayout layout)
        {
            recyclerList = new RecyclerView(Activity);
            recyclerList.SetBackgroundColor(ListVM.ChromeTransparentBackgroundColor.ToPlatformColor());
            // 16dp of horizontal padding on each side; there is no vertical padding.
            recyclerList.SetPadding(PixelHelper.DipToPixels(16), 0, PixelHelper.DipToPixels(16), 0);

            layout.AddViewInGrid(recyclerList, new CustomAdaptiveGridLayout.AdaptivePositions()
            {
                Portrait = new CustomAdaptiveGridLayout.AdaptivePosition(2, 0, 1, 1, null),
                Landscape = new CustomAdaptiveGridLayout.AdaptivePosition(0, 1, 2, 1, marginDef: TopMargin)
            });
            layoutManager = new LinearLayoutManager(Activity);
            recyclerList.SetLayoutManager(layoutManager);

            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            recyclerAdapter = new CalendarItemAdapter(ViewModel.CalendarItems);
            // The scroll is requested before the adapter is attached; LinearLayoutManager keeps it
            // as a pending position and applies it on the next layout.
            layoutManager.ScrollToPositionWithOffset(ViewModel.GetCalendarItemPosition(ViewModel.CurrentDate), 0);
            recyclerList.SetAdapter(recyclerAdapter);
            scrollListener = new RecyclerScrollListener();
            recyclerList.AddOnScrollListener(scrollListener);
            // Every scroll notification reports the current top item to the view model through
            // ScrollListener_ScrollChange.
            scrollListener.ScrollChange += ScrollListener_ScrollChange;
            ViewModel.ScrollListToDateRequested += ViewModel_ScrollListToDateRequested;
        }

        private void ScrollListener_ScrollChange()
        {
            // LinearLayoutManager returns -1 here when no item is visible, such as when the list
            // is empty, and that value is passed on as is.
            int position = layoutManager.FindFirstVisibleItemPosition();
            ViewModel.OnCurrentCalendarItemsPositionChangedCommand(position);
        }

        private void ViewModel_ScrollListToDateRequested(AppDate newDate)
        {
            int newPosition = ViewModel.GetCalendarItemPosition(newDate);
            // An offset of 0 places the target item flush with the top of the list.
            layoutManager.ScrollToPositionWithOffset(newPosition, 0);
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Only a CalendarItems change is handled: the adapter swaps to the new list and
                // scrolls back to the current date.
                if (e.PropertyName == nameof(ListVM.CalendarItems))
                {
                    recyclerAdapter.Refresh(ViewModel.CalendarItems);
                    layoutManager.ScrollToPositionWithOffset(ViewModel.GetCalendarItemPosition(ViewModel.CurrentDate), 0);
                }
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        /// <summary>
        /// Holds the views of one list_day_item row. Colours and the click handler are set up once
        /// per holder, and Bind replaces the content each time the row is recycled.
        /// </summary>
        public class CalendarItemViewHolder : RecyclerView.ViewHolder
        {
            private Color chromeTextColor;
            private Color signalTextColor;

            private Action ItemClick;
            private TextView Month;
            private TextView Day;
            private LinearLayout CalendarItem;
            private View Divider;
            private TextView Title;
            private TextView Subtitle;

            public CalendarItemViewHolder(View itemView) : base(itemView)
            {
                // Read once per holder from static view-model properties, not from the item being
                // bound.
                chromeTextColor = ListDayVM.ChromeTextColor.ToPlatformColor();
                signalTextColor = ListDayVM.ChromeSignalTextColor.ToPlatformColor();

                Month = itemView.FindViewById<TextView>(Resource.Id.monthName);
                Month.SetTextColor(chromeTextColor);
                Day = itemView.FindViewById<TextView>(Resource.Id.dayName);
                Day.SetTextColor(chromeTextColor);

                CalendarItem = itemView.FindViewById<LinearLayout>(Resource.Id.calendarItem);

                Color appointmentTextColor = CalendarItemBase.AppointmentTextColor.ToPlatformColor();

                Divider = itemView.FindViewById<View>(Resource.Id.divider);
                Divider.SetBackgroundColor(appointmentTextColor);

                Title = itemView.FindViewById<TextView>(Resource.Id.txtTitle);
                Title.SetTextColor(appointmentTextColor);

                Subtitle = itemView.FindViewById<TextView>(Resource.Id.txtSubtitle);
                // The subtitle uses a secondary shade derived from the appointment colour, so it
                // stays paired with the title colour.
                Subtitle.SetTextColor(ColorHelper.GetSecondaryTextColor(appointmentTextColor));

                // Subscribed once per holder. Bind only swaps ItemClick, so a recycled holder
                // invokes the command of the item it currently shows.
                CalendarItem.Click += CalendarItem_Click;
            }

            public void Bind(ListCalendarItemVM calendarItem, bool lastItemInDay)
            {
                ItemClick = calendarItem.OnSelectCommand;

                Month.Text = calendarItem.Header?.MonthName;
                // Without a Header, both the month and day labels are hidden.
                Month.Visibility = (calendarItem.Header?.MonthVisible ?? false).ToVisibility();

                Day.Text = calendarItem.Header?.DayName;
                Day.Visibility = (calendarItem.Header?.DayVisible ?? false).ToVisibility();

                // The header item gets the top corners and the day's last item gets the bottom
                // corners. For a day with three items, the first is rounded on top, the middle is
                // square and the third is rounded at the bottom; a single item is rounded on all
                // four corners.
                CornerDef cornerDef = CornerDef.None;

                if (calendarItem.Header != null)
                {
                    cornerDef |= CornerDef.TopLeft;
                    cornerDef |= CornerDef.TopRight;
                }
                if (lastItemInDay)
                {
                    cornerDef |= CornerDef.BottomLeft;
                    cornerDef |= CornerDef.BottomRight;
                }

                Drawable calendarItemBackground = CornerBackground.GetBackground(calendarItem.Color.GetColor(calendarItem.RsvpStatus), cornerDef);
                CalendarItem.SetBackgroundDrawableExt(calendarItemBackground);

                // Shown only when a Header exists and DayVisible is false. With a null Header,
                // !null stays null and ?? turns it into false, which hides the divider.
                Divider.Visibility = (!calendarItem.Header?.DayVisible ?? false).ToVisibility();

                Title.Text = calendarItem.Text;

                Subtitle.Text = calendarItem.TimeAndLocation;
                Subtitle.Visibility = (!string.IsNullOrEmpty(calendarItem.TimeAndLocation)).ToVisibility();

                // Recycled holders keep their last colour, so the day colour is set again on each
                // bind that has a header. Without a header, the day label is hidden anyway.
                if (calendarItem.Header != null)
                {
                    Day.SetTextColor(calendarItem.Header.IsToday ? signalTextColor : chromeTextColor);
                }
            }

            private void CalendarItem_Click(object sender, EventArgs e)
            {
                // The clicked item view is stored as the anchor before the command runs.
                MainActivity.Instance.LastAnchor = CalendarItem;
                ItemClick?.Invoke();
            }
        }

        public class CalendarItemAdapter : RecyclerView.Adapter
        {
            /// <summary>
            /// Replaced wholesale by Refresh; the adapter never edits the list itself.
            /// </summary>
            public List<ListCalendarItemVM> calendarItems;

            public CalendarItemAdapter(List<ListCalendarItemVM> calendarItems)
            {
                this.calendarItems = calendarItems;
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                // Passing parent with attachToRoot false gives the row the parent's layout params
                // without adding it to the parent.
                View itemView = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.list_day_item, parent, false);
                return new CalendarItemViewHolder(itemView);
            }

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                CalendarItemViewHolder itemHolder = holder as CalendarItemViewHolder;

                ListCalendarItemVM calendarItem = calendarItems[position];
                // True for the final item or when the next item starts a new header. With 4 items
                // and position 3, the test 3 >= 3 succeeds, so the short-circuit keeps
                // calendarItems[4] from being read.
                bool lastItemInDay = position >= calendarItems.Count - 1 || calendarItems[position + 1].Header != null;
                itemHolder.Bind(calendarItem, lastItemInDay);
            }

            public override int ItemCount => calendarItems.Count;

            /// <summary>
            /// NotifyDataSetChanged rebinds every visible row against the new list.
            /// </summary>
            public void Refresh(List<ListCalendarItemVM> calendarItems)
            {
                this.calendarItems = calendarItems;
                NotifyDataSetChanged();
            }
        }
    }
}
