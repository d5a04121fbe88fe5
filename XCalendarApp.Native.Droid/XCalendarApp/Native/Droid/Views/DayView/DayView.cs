/*
 * Renders one day page: the day and month names, a whole-day strip laid out as a grid, and a
 * scrollable 24-hour area with an hour-label column beside an item column. Initialize builds these
 * views once per instance. Bind attaches a DayVM, fills the texts, renders both item lists and
 * follows PropertyChanged so list changes re-render. Unbind drops that subscription so a recycled
 * view stops following the old page. Clicks and drops on hours, the whole-day area and the headers
 * go to commands on whichever DayVM is currently bound.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.UI.Droid.Util;
using PrideTia.Apps.Native.Droid.Util;
using PrideTia.Apps.ViewModels.Common;
using XCalendarApp.Native.Droid.Controls;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.ContentView;
using XCalendarApp.ViewModels.Themes;
using XCalendarApp.ViewModels.Views.DayView;
using Orientation = Android.Widget.Orientation;
using Color = Android.Graphics.Color;
using View = Android.Views.View;
using ViewMargin = Controls.ViewMargin;

namespace XCalendarApp.Native.Droid.Views.DayView;

public class DayView : LinearLayout, IContentPageView<DayVM>
{
  public static readonly ViewMargin WholeDayAppointmentViewMargin = new ViewMargin { Bottom = LayoutManager.Size1dp, Right = LayoutManager.Size1dp};

  private static readonly ViewMargin MarginRight = new ViewMargin { Right = LayoutManager.Size1dp};

  /// <summary>
  /// Both the whole-day grid and the hour grid use these columns, a fixed left column and a star
  /// column for the rest, so their left and right columns line up.
  /// </summary>
  private static readonly ColumnDefinition[] ColumnDefintions = new ColumnDefinition[]
  {
    new ColumnDefinition{Width = LayoutManager.LeftContentMarginWidth},
    new ColumnDefinition{Width = ColumnDefinition.Star},
  };

  /// <summary>
  /// Height in pixels of each whole-day row below the sub-header, converted once from 24dp.
  /// </summary>
  public static readonly int WholeDayHeight = PixelHelper.DipToPixels(24);

  private TextView txtDayName;
  private TextView txtMonthName;
  private CustomGridLayout wholeDayGrid;

  private Grid24 grid24_hours;
  private Grid24 grid24;

  private ScrollViewer24 scrollViewer24;

  private TextView dayHeader;
  private View dayBackgroundEmptyHeader;
  private View wholeDayBackground;

  public DayVM PageVM { get; private set; }

  public DayView(Context context) : base(context)
  {
    Initialize();
  }

  public DayView(Context context, IAttributeSet attrs) : base(context, attrs)
  {
    Initialize();
  }

  public DayView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
  {
    Initialize();
  }

  private void Initialize()
  {
    // Inflating into this adds the layout's views, including the day and month text views, as the
    // first children; the whole-day grid and the scroll viewer are added after them and so stack
    // below in this vertical layout.
    var view = Inflate(Context, Resource.Layout.day_layout, this);
    Orientation = Orientation.Vertical;

    txtDayName = FindViewById<TextView>(Resource.Id.day_layout_txt_DayName);
    txtMonthName = FindViewById<TextView>(Resource.Id.day_layout_txt_MonthName);

    // Created before the scroll viewer is added, so the whole-day strip sits above the hour area.
    wholeDayGrid = CreateWholeDayGrid();

    //================

    scrollViewer24 = new ScrollViewer24(Context);
    scrollViewer24.FillViewport = true;
    AddView(scrollViewer24, new ViewGroup.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));

    // This local grid holds the two 24-hour columns inside the scroll viewer; the whole-day strip
    // is the separate wholeDayGrid field.
    var wholedayGrid = new Horizontal24GridLayout(Context, ColumnDefintions);

    scrollViewer24.AddView(wholedayGrid, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

    grid24_hours = new Grid24(Context);
    wholedayGrid.AddViewInGrid(grid24_hours, 0, 0, 1, 1, MarginRight);

    grid24 = new Grid24(Context);

    wholedayGrid.AddViewInGrid(grid24, 0, 1, 1, 1, MarginRight);

    // Both hour columns send clicks to the same handler, so tapping an hour label or the item area
    // at that hour runs the same command.
    grid24_hours.OnHourClick += hour =>
    {
      DayHourClick(hour);
    };

    grid24.OnHourClick += hour =>
    {
      DayHourClick(hour);
    };

    grid24.OnDrag += Grid24_OnDrag;

    Color color = DayVM.HeaderTextColor.ToPlatformColor();
    txtDayName.SetTextColor(color);
    txtMonthName.SetTextColor(color);

    txtMonthName.Click += delegate(object o, EventArgs a)
    {
      try
      {
        SubTitleClick();
      }
      catch (Exception e)
      {
        GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
      }
    };

    grid24_hours.SetHours(DayVM.Hours);
    grid24_hours.OnDrag += Grid24_OnDrag;

    // Bind calls ScrollToStartHour again for each page, so a recycled view also opens at the start
    // hour.
    scrollViewer24.ScrollToStartHourPreDraw();
  }

  private CustomGridLayout CreateWholeDayGrid()
  {
    CustomGridLayout gridLayout = new CustomGridLayout(Context);
    
    // Added with height 0; the grid must be in this layout before SetWholeDaysGridHeight, which
    // reads and replaces its LayoutParameters.
    AddView(gridLayout, new ViewGroup.LayoutParams(LayoutParams.MatchParent, 0));

    // The grid starts with two rows, the sub-header row and one empty whole-day row, which matches
    // zero items in RenderWholeDayCalendarItems.
    int ciWholeDaysGridRowCount = 2;
    SetWholeDaysGridRowCount(gridLayout, ciWholeDaysGridRowCount);
    SetWholeDaysGridHeight(gridLayout, ciWholeDaysGridRowCount);

    Color bgColor = ThemeController.Instance.ChromeTransparentBackgroundColor.ToPlatformColor();

    // Four fixed children are added in this order: header background at (0,0), dayHeader at (0,1),
    // dayBackgroundEmptyHeader at (1,0) and wholeDayBackground at (1,1).
    // RenderWholeDayCalendarItems relies on these being the first four children.
    View headerBackground = new View(Context);
    headerBackground.SetBackgroundColor(bgColor);
    gridLayout.AddViewInGrid(headerBackground, 0, 0, 1, 1, WholeDayAppointmentViewMargin);

    dayHeader = new TextView(Context);
    dayHeader.SetBackgroundColor(bgColor);
    dayHeader.Gravity = GravityFlags.Right | GravityFlags.CenterVertical;
    dayHeader.SetPadding(0, 0, PixelHelper.DipToPixels(5), 0);

    dayHeader.SetTextColor(DayVM.ChromeTextColor.ToPlatformColor());

    dayHeader.Click += delegate (object o, EventArgs a)
    {
      try
      {
        DayHeaderClick();
      }
      catch (Exception e)
      {
        GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
      }
    };

    gridLayout.AddViewInGrid(dayHeader, 0, 1, 1, 1, WholeDayAppointmentViewMargin);

    dayBackgroundEmptyHeader = new View(Context);
    dayBackgroundEmptyHeader.SetBackgroundColor(bgColor);

    dayBackgroundEmptyHeader.Click += delegate (object o, EventArgs a)
    {
      try
      {
        WholeDayClick();
      }
      catch (Exception e)
      {
        GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
      }
    };

    gridLayout.AddViewInGrid(dayBackgroundEmptyHeader, 1, 0, 1, 1, WholeDayAppointmentViewMargin);

      wholeDayBackground = new View(Context);

    wholeDayBackground.SetBackgroundColor(bgColor);

    wholeDayBackground.Click += delegate (object o, EventArgs a)
    {
      try
      {
        WholeDayClick();
      }
      catch (Exception e)
      {
        GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
      }
    };

    wholeDayBackground.Drag += WholeDayBackground_Drag;

    gridLayout.AddViewInGrid(wholeDayBackground, 1, 1, 1, 1, WholeDayAppointmentViewMargin);

    return gridLayout;
  }

  private void SetWholeDaysGridRowCount(CustomGridLayout wholeDayGrid, int newRowCount)
  {
    // newRowCount must be at least 1 because row 0 is always set: row 0 gets the sub-header height
    // and every later row is a star row.
    RowDefinition[] rows = new RowDefinition[newRowCount];

    rows[0].Height = LayoutManager.SubHeaderHeight;

    for (int i = 1; i < newRowCount; i++)
    {
      rows[i].Height = RowDefinition.Star;
    }

    wholeDayGrid.SetDefinitions(rows, ColumnDefintions);
  }

  private void SetWholeDaysGridHeight(CustomGridLayout wholeDayGrid, int newRowCount)
  {
    // Example: 4 rows give SubHeaderHeight + 3 × WholeDayHeight; the initial 2 rows give the
    // sub-header plus one 24dp row.
    int newHeight = LayoutManager.SubHeaderHeight + ((newRowCount - 1) * WholeDayHeight);
    ViewGroup.LayoutParams layoutParams = wholeDayGrid.LayoutParameters;
    layoutParams.Height = newHeight;
    wholeDayGrid.LayoutParameters = layoutParams;
  }

  private void WholeDayBackground_Drag(object sender, View.DragEventArgs e)
  {
    // PageVM is read when the drop arrives, so the drop data and close action reach whichever day
    // is bound at that moment.
    DragHelper.HandleDragEvent(sender, e, (onCloseAction, data) =>
    {
      PageVM.OnDropWholeDayCommand(data, onCloseAction);
    });
  }

  private void Grid24_OnDrag(View sender, View.DragEventArgs dea, int hour)
  {
    DragHelper.HandleDragEvent(sender, dea, (onCloseAction, data) =>
      {
        // The hour comes from the grid's drag event and is passed with the drop data to the bound
        // page.
        PageVM.OnDropHourCommand(data, onCloseAction, hour);
      });
  }

  private void SubTitleClick()
  {
    PageVM.OnClickSubTitleCommand();
  }

  private void DayHourClick(int hour)
  {
    PageVM.OnClickHourCommand(hour);
  }

  private void DayHeaderClick()
  {
    PageVM.OnClickDayHeaderCommand();
  }

  private void WholeDayClick()
  {
    PageVM.OnClickWholeDayCommand();
  }

  public void Bind(DayVM dayVM)
  {
    // PageVM is set first because the render calls, the click handlers and the PropertyChanged
    // handler all read it.
    PageVM = dayVM;
    txtDayName.Text = dayVM.DayName;
    txtMonthName.Text = dayVM.MonthName;

    dayHeader.Text = dayVM.WeekNumber;

    // Each Bind must be matched by Unbind before the next Bind on this view, or the old page would
    // keep re-rendering it; the adapter unbinds in DestroyItem.
    dayVM.PropertyChanged += DayVM_PropertyChanged;
    RenderWholeDayCalendarItems(PageVM.WholeDayCalendarItems);
    RenderHourCalendarItems(PageVM.HourCalendarItems);

    grid24_hours.SetTimeTicker(dayVM.TimeTickerVM);
    grid24.SetTimeTicker(dayVM.TimeTickerVM);

    scrollViewer24.ScrollToStartHour();
  }

  private void DayVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
  {
    try
    {
      // Only the two item lists trigger work, and each change re-renders that list in full.
      if (e.PropertyName == nameof(DayVM.WholeDayCalendarItems))
      {
        RenderWholeDayCalendarItems(PageVM.WholeDayCalendarItems);
      }

      if (e.PropertyName == nameof(DayVM.HourCalendarItems))
      {
        RenderHourCalendarItems(PageVM.HourCalendarItems);
      }
    }
    catch (Exception ex)
    {
      GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
    }
  }

  private void RenderWholeDayCalendarItems(List<DayViewCalendarItemVM> items)
  {
    // The four fixed children from CreateWholeDayGrid are kept, and every child after them is an
    // item view from the last render that gets removed.
    int ciDefaultItemsInGrid = 4;

    int miCalendarItemCount = items.Count;

    //delete views in grid
    wholeDayGrid.RemoveViews(ciDefaultItemsInGrid, wholeDayGrid.ChildCount - ciDefaultItemsInGrid);

    // One sub-header row, one row per item and one extra row. Example: 3 items give 5 rows, and an
    // item with RowIndexWholeDayGrid 0 goes to row 1.
    int llWholeDayRowCount = miCalendarItemCount + 2;

    if (llWholeDayRowCount != wholeDayGrid.RowDefinitions.Length)
    {
      // When growing, rows are added before the backgrounds are stretched. When shrinking, rows
      // are cut only after the spans and height shrink. Either way a background never spans rows
      // the grid lacks.
      if (llWholeDayRowCount > wholeDayGrid.RowDefinitions.Length)
      {
        SetWholeDaysGridRowCount(wholeDayGrid, llWholeDayRowCount);
      }

      // Both backgrounds span from row 1 to the last row, so a tap anywhere in the whole-day area
      // outside an item reaches WholeDayClick.
      wholeDayGrid.SetViewPosition(dayBackgroundEmptyHeader, 1, 0, (short)(llWholeDayRowCount - 1), 1,
        WholeDayAppointmentViewMargin);
      wholeDayGrid.SetViewPosition(wholeDayBackground, 1, 1, (short)(llWholeDayRowCount - 1), 1,
        WholeDayAppointmentViewMargin);

      SetWholeDaysGridHeight(wholeDayGrid, llWholeDayRowCount);

      if (llWholeDayRowCount < wholeDayGrid.RowDefinitions.Length)
      {
        SetWholeDaysGridRowCount(wholeDayGrid, llWholeDayRowCount);
      }
    }

    foreach (var item in items)
    {
      var textView = DayCalendarItemButton.Create(Context, item, GravityFlags.Left | GravityFlags.CenterVertical, 1);
      // Items go only in column 1, one row per item; the +1 skips the sub-header row.
      wholeDayGrid.AddViewInGrid(textView,
        (short)(item.RowIndexWholeDayGrid + 1), 1, 1, 1, WholeDayAppointmentViewMargin);
    }
  }

  private void RenderHourCalendarItems(List<DayViewCalendarItemVM> items)
  {
    grid24.RemoveAllCalendarItems();

    foreach (var item in items)
    {
      // Hour items are added without a row or column, unlike whole-day items, and the list is
      // rebuilt from scratch on each change.
      var textView = DayCalendarItemButton.Create(Context, item, GravityFlags.Left | GravityFlags.Top);
      grid24.AddView(textView);
    }
  }

  public void Unbind()
  {
    // PageVM is null only before the first Bind; it is not cleared here, so the adapter can still
    // read it after Unbind.
    if (PageVM != null)
    {
      PageVM.PropertyChanged -= DayVM_PropertyChanged;
    }
  }
}
