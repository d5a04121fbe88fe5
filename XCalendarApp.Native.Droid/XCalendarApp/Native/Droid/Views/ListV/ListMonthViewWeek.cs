/*
 * Draws one week of the list month view as a grid. Row 0 holds a week number cell and seven day
 * number cells. The rows below hold coloured lines, one per calendar item, spanning the days it
 * covers. BindWeek moves the PropertyChanged subscription to a new ListMonthWeekVM, fills the day
 * headers, marks the selected day and renders the items. Later CalendarItems and SelectedDayIndex
 * changes re-render or re-mark. Item lines are pooled: ClearCalendarItems pushes them into a stack
 * before removing them, and CreateLine pops from it, so rebinding a recycled week reuses views.
 * Each day cell's Tag holds its 1-based column, which maps clicks and drops back to weekVM.Days.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.UI.Droid;
using BraneLin.Apps.UI.Droid.Util;
using Controls;
using PrideTia.Apps.Native.Droid.Util;
using System;
using System.Collections.Generic;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Views.ListView.Months;
using XCalendarApp.ViewModels.Views.MonthView;

namespace XCalendarApp.Native.Droid.Views.ListV
{
  public class ListMonthViewWeek : CustomGridLayout
  {
    #region Fields

    /// <summary>
    /// A 1 dp top and right margin keeps stacked lines and lines on neighbouring days visually
    /// apart.
    /// </summary>
    private readonly static ViewMargin _lineMargin = new ViewMargin { Top = LayoutManager.Size1dp, Right = LayoutManager.Size1dp };
    private TextView txtWeekNr;
    private TextView txtDay1;
    private TextView txtDay2;
    private TextView txtDay3;
    private TextView txtDay4;
    private TextView txtDay5;
    private TextView txtDay6;
    private TextView txtDay7;
    private TextView selectedDay;
    private int emptyChildCount;
    private Stack<View> CalendarItemLinesReUsePool = new Stack<View>();
    /// <summary>
    /// Equals the six row definitions; AddCalendarItem uses it to cap which item rows are drawn.
    /// </summary>
    private short MaxAppointmentRows = (short)RowDefintions.Length;
    private ListMonthWeekVM weekVM;

    #endregion Fields

    #region Constructors

    public ListMonthViewWeek(Context context)
      : base(context, null, null)
    {
      // Column 0 holds the week number and gets width 0 when week numbers are off.
      // ColumnDefintions is static, so this write also changes the array for every instance built
      // afterwards.
      ColumnDefintions[0].Width = ListMonthVM.ShowWeekNumbers ? ColumnDefinition.Star : 0;
      SetDefinitions(RowDefintions, ColumnDefintions);
      Initialize();
    }

    #endregion Constructors

    private void Initialize()
    {
      txtDay1 = CreateTextDay(0);
      txtDay2 = CreateTextDay(1);
      txtDay3 = CreateTextDay(2);
      txtDay4 = CreateTextDay(3);
      txtDay5 = CreateTextDay(4);
      txtDay6 = CreateTextDay(5);
      txtDay7 = CreateTextDay(6);
      txtWeekNr = CreateTextWeekNr();
      txtWeekNr.SetTextColor(ListMonthWeekVM.ChromeTextColor.ToPlatformColor());
      SetViewDaySettings(txtDay1);
      SetViewDaySettings(txtDay2);
      SetViewDaySettings(txtDay3);
      SetViewDaySettings(txtDay4);
      SetViewDaySettings(txtDay5);
      SetViewDaySettings(txtDay6);
      SetViewDaySettings(txtDay7);
      // Counts the eight fixed header views; ClearCalendarItems treats any child beyond this count
      // as a calendar item line.
      emptyChildCount = ChildCount;
    }

    private TextView CreateTextDay(int i)
    {
      var textView = new TextView(Context);
      SetTextDayStyle(textView, false);
      // The Tag is 1-based; GetWeekDayVM parses it and subtracts 1 to index weekVM.Days, so Tag 1
      // maps to Days[0].
      textView.Tag = i + 1;
      AddViewInGrid(textView, 0, (short)(i + 1), MaxAppointmentRows);
      return textView;
    }

    private void SetTextDayStyle(TextView textView, bool selected)
    {
      // A selected day uses the larger TextAppearance in bold, and others use TextAppearanceSmall.
      // Applying the appearance again also resets the text colour, so callers set the colour
      // afterwards.
      int style = selected ? Android.Resource.Style.TextAppearance : Android.Resource.Style.TextAppearanceSmall;
      textView.SetTextAppearanceExt(Context, style);

      if (selected)
      {
        textView.SetTypeface(null, TypefaceStyle.Bold);
      }

      textView.Gravity = GravityFlags.Center;
    }

    private TextView CreateTextWeekNr()
    {
      var textView = new TextView(Context);
      textView.SetTextAppearanceExt(Context, Android.Resource.Style.TextAppearanceSmall);
      textView.Gravity = GravityFlags.Center;
      textView.SetTextSize(ComplexUnitType.Px, LayoutManager.AppointmentTextSize);
      AddViewInGrid(textView, 0, 0, MaxAppointmentRows);
      return textView;
    }

    #region Events

    private void SetViewDaySettings(View viewDay)
    {
      viewDay.Click += ViewDay_Click;
      viewDay.Drag += ViewDay_Drag;
    }

    private ListMonthWeekDayVM GetWeekDayVM(View view)
    {
      int dayIndex = int.Parse(view.Tag.ToString()) - 1;
      return weekVM.Days[dayIndex];
    }

    private void ViewDay_Click(object sender, EventArgs e)
    {
      try
      {
        var view = sender as View;
        var weekDayVM = GetWeekDayVM(view);
        weekDayVM.OnDaySelectedCommand();
      }
      catch (Exception ex) { GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex); }
    }

    private void ViewDay_Drag(object sender, View.DragEventArgs e)
    {
      var view = sender as View;
      // DragHelper hands over the dropped data and a close action, and the drop goes to the day
      // view model under the view that got the event.
      DragHelper.HandleDragEvent(sender, e, (onCloseAction, data) =>
      {
        GetWeekDayVM(view).OnDropCommand(data, onCloseAction);
      });
    }

    public void BindWeek(ListMonthWeekVM newWeekVM)
    {
      // The old week is unsubscribed first so its changes no longer redraw this view once it shows
      // another week.
      if (weekVM != null)
      {
        weekVM.PropertyChanged -= Week_PropertyChanged;
      }

      weekVM = newWeekVM;

      // A null week leaves the view unbound, with the previous headers and lines still shown.
      if (newWeekVM == null)
      {
        return;
      }

      txtWeekNr.Text = newWeekVM.WeekNumber;
      SetDayHeader(txtDay1, 0);
      SetDayHeader(txtDay2, 1);
      SetDayHeader(txtDay3, 2);
      SetDayHeader(txtDay4, 3);
      SetDayHeader(txtDay5, 4);
      SetDayHeader(txtDay6, 5);
      SetDayHeader(txtDay7, 6);
      newWeekVM.PropertyChanged += Week_PropertyChanged;
      // Selection and items are applied after subscribing, so a change raised from here on also
      // reaches this view.
      SetSelectedDay(newWeekVM.SelectedDayIndex);
      RenderCalendarItems();
    }

    private void SetDayHeader(TextView txtDay, int dayIndex)
    {
      var dayVM = weekVM.Days[dayIndex];
      txtDay.Text = dayVM.DayNumber.ToString();
      Color dayHeaderTextColor = dayVM.DayHeaderTextColor.ToPlatformColor();
      txtDay.SetTextColor(dayHeaderTextColor);
    }

    private void SetViewDayBackgroundColor(View txtDay)
    {
      txtDay.SetBackgroundColor(MonthWeekDayVM.DayBackgroundColor.ToPlatformColor());
    }

    /// <summary>
    /// Only the handler is removed, and weekVM stays set, so a later BindWeek unsubscribes it once
    /// more before switching.
    /// </summary>
    public void Unbind()
    {
      if (weekVM != null)
      {
        weekVM.PropertyChanged -= Week_PropertyChanged;
      }
    }

    private void Week_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      try
      {
        if (e.PropertyName == nameof(ListMonthWeekVM.CalendarItems))
        {
          RenderCalendarItems();
        }

        if (e.PropertyName == nameof(ListMonthWeekVM.SelectedDayIndex))
        {
          SetSelectedDay(weekVM.SelectedDayIndex);
        }
      }
      catch (Exception ex) { GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex); }
    }

    private void SetSelectedDay(int selectedDayIndex)
    {
      // The previous day cell goes back to the normal style and its own day's header colour before
      // a new one is picked.
      if (selectedDay != null)
      {
        SetTextDayStyle(selectedDay, false);

        var weekDayVM = GetWeekDayVM(selectedDay);
        var dayHeaderTextColor = weekDayVM.DayHeaderTextColor.ToPlatformColor();
        selectedDay.SetTextColor(dayHeaderTextColor);

        selectedDay = null;
      }

      // -1 means no day of this week is selected, so only the reset above is applied.
      if (selectedDayIndex == -1)
      {
        return;
      }

      switch (selectedDayIndex)
      {
        case 0:
          selectedDay = txtDay1;
          break;
        case 1:
          selectedDay = txtDay2;
          break;
        case 2:
          selectedDay = txtDay3;
          break;
        case 3:
          selectedDay = txtDay4;
          break;
        case 4:
          selectedDay = txtDay5;
          break;
        case 5:
          selectedDay = txtDay6;
          break;
        case 6:
          selectedDay = txtDay7;
          break;
      }

      SetTextDayStyle(selectedDay, true);

      // The colour is set after SetTextDayStyle because applying the text appearance replaces it.
      var dayHeaderTextColor2 = weekVM.Days[selectedDayIndex].DayHeaderTextColor.ToPlatformColor();
      selectedDay.SetTextColor(dayHeaderTextColor2);
    }

    #endregion Events

    #region Calendar Items

    public void RenderCalendarItems()
    {
      var calendarItemVMs = weekVM.CalendarItems;
      // The old lines go back to the pool before the new ones are added, so each render can reuse
      // them.
      ClearCalendarItems();

      foreach (var calendarItemVM in calendarItemVMs)
      {
        AddCalendarItem(calendarItemVM);
      }

      // The day numbers are written again after every render, not only in BindWeek.
      txtDay1.Text = weekVM.Days[0].DayNumber.ToString();
      txtDay2.Text = weekVM.Days[1].DayNumber.ToString();
      txtDay3.Text = weekVM.Days[2].DayNumber.ToString();
      txtDay4.Text = weekVM.Days[3].DayNumber.ToString();
      txtDay5.Text = weekVM.Days[4].DayNumber.ToString();
      txtDay6.Text = weekVM.Days[5].DayNumber.ToString();
      txtDay7.Text = weekVM.Days[6].DayNumber.ToString();
    }

    private void ClearCalendarItems()
    {
      // The first ChildCount - emptyChildCount children are taken as item lines, which matches
      // InsertViewInGrid being called with 0 as its first argument. Example: 8 fixed views plus 3
      // lines gives 11 children, so children 0 to 2 are pushed and removed.
      if (ChildCount > emptyChildCount)
      {
        var linesCount = ChildCount - emptyChildCount;

        for (int i = 0; i < linesCount; i++)
        {
          // Reuse lines
          var line = GetChildAt(i);
          CalendarItemLinesReUsePool.Push(line);
        }

        RemoveViews(0, linesCount);
      }
    }

    private View CreateLine()
    {
      // A pooled line keeps its old background and layout values; AddCalendarItem sets the
      // background and grid place again.
      if (CalendarItemLinesReUsePool.Count > 0)
      {
        return CalendarItemLinesReUsePool.Pop();
      }

      return new View(Context);
    }

    private void AddCalendarItem(ListMonthWeekCalendarItemVM calendarItemVM)
    {
      var row = calendarItemVM.Row;

      // MaxAppointmentRows - 2 is 4, so item rows 0 to 3 are drawn in grid rows 1 to 4, and items
      // in row 4 or higher are not drawn at all.
      if (row < MaxAppointmentRows - 2)
      {
        var startDay = calendarItemVM.StartDay;
        var numberOfDays = calendarItemVM.NumberOfDays;
        var calendarItemLine = CreateLine();

        var drawable = CalendarItemButtonHelper.GetDrawable(calendarItemVM.Color, calendarItemVM.RsvpStatus, 150);
        calendarItemLine.SetBackgroundDrawableExt(drawable);
        // The column is startDay + 1 because column 0 belongs to the week number. The line spans
        // one row and numberOfDays columns, so StartDay 2 with 3 days covers columns 3 to 5.
        InsertViewInGrid(calendarItemLine, 0, (short)(row + 1), (short)(startDay + 1), 1, numberOfDays, _lineMargin);
      }
    }

    #endregion Calendar Items

    /// <summary>
    /// Eight equal star columns: the week number first, then the seven days; the constructor may
    /// set column 0 to width 0.
    /// </summary>
    private static ColumnDefinition[] ColumnDefintions = new ColumnDefinition[]
    {
      new ColumnDefinition { Width = ColumnDefinition.Star },
      new ColumnDefinition { Width = ColumnDefinition.Star },
      new ColumnDefinition { Width = ColumnDefinition.Star },
      new ColumnDefinition { Width = ColumnDefinition.Star },
      new ColumnDefinition { Width = ColumnDefinition.Star },
      new ColumnDefinition { Width = ColumnDefinition.Star },
      new ColumnDefinition { Width = ColumnDefinition.Star },
      new ColumnDefinition { Width = ColumnDefinition.Star }
    };

    /// <summary>
    /// Six equal star rows: row 0 for the day headers and the rest for item lines.
    /// </summary>
    private static RowDefinition[] RowDefintions = new RowDefinition[]
    {
      new RowDefinition { Height = RowDefinition.Star },
      new RowDefinition { Height = RowDefinition.Star },
      new RowDefinition { Height = RowDefinition.Star },
      new RowDefinition { Height = RowDefinition.Star },
      new RowDefinition { Height = RowDefinition.Star },
      new RowDefinition { Height = RowDefinition.Star }
    };
  }
}
