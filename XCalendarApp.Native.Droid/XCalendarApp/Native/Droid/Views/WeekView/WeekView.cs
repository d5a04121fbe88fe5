/*
 * Draws one week as an Android view. An inflated title row sits on top, with a whole-day grid
 * below it: row 0 holds the day names and the rows after it hold all-day items. Below that is a
 * scrolling area where an hour column and seven per-day hour grids sit side by side. Initialize
 * builds every view once. Bind then attaches a WeekVM, fills the headers and items, and subscribes
 * to the week's and each day's PropertyChanged so item lists re-render when they change. Clicks
 * and drops are routed by column index into PageVM.Days, so they need Bind to have set PageVM;
 * Unbind detaches the handlers Bind added.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Controls;
using PrideTia.Apps.ViewModels.Common;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.UI.Droid.Util;
using XCalendarApp.Native.Droid.Controls;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.ContentView;
using XCalendarApp.Native.Droid.Views.DayView;
using XCalendarApp.ViewModels.Themes;
using XCalendarApp.ViewModels.Views.DayView;
using XCalendarApp.ViewModels.Views.WeekView;
using Orientation = Android.Widget.Orientation;
using Exception = System.Exception;
using EventArgs = System.EventArgs;
using Color = Android.Graphics.Color;

namespace XCalendarApp.Native.Droid.Views.WeekView {
    public class WeekView : LinearLayout, IContentPageView<WeekVM> {
        /// <summary>
        /// One dp gap to the right of each column in the scrolling grid.
        /// </summary>
        private static readonly ViewMargin MarginRight = new ViewMargin {
            Right = LayoutManager.Size1dp
        };
        /// <summary>
        /// Eight columns shared by the whole-day grid and the scrolling hour grid so their day
        /// columns line up: column 0 has the fixed left margin width for hour labels, and columns 1
        /// to 7 split the rest equally, one per weekday.
        /// </summary>
        private static readonly ColumnDefinition[] ColumnDefintions = new[] {
            new ColumnDefinition { Width = LayoutManager.LeftContentMarginWidth },
            new ColumnDefinition{ Width = ColumnDefinition.Star},
            new ColumnDefinition{ Width = ColumnDefinition.Star},
            new ColumnDefinition{ Width = ColumnDefinition.Star},
            new ColumnDefinition{ Width = ColumnDefinition.Star},
            new ColumnDefinition{ Width = ColumnDefinition.Star},
            new ColumnDefinition{ Width = ColumnDefinition.Star},
            new ColumnDefinition{ Width = ColumnDefinition.Star}
        };

        private TextView txtWeekname;
        private TextView txtWeekNumber;
        private CustomGridLayout wholeDaysGrid;
        /// <summary>
        /// Hour label column in column 0 of the scrolling grid; it gets WeekVM.Hours and the week's
        /// time ticker, not appointments.
        /// </summary>
        private Grid24 grid24_hours;

        //https://stackoverflow.com/questions/20719607/how-do-you-implement-a-horizontal-and-vertical-scrollview-in-android
        //https://stackoverflow.com/questions/35287757/implementing-horizontal-and-vertical-scrolling/55153966
        private ScrollViewer24 scrollViewer24;
        /// <summary>
        /// One hour grid per weekday; index i sits in grid column i + 1.
        /// </summary>
        private Grid24[] grids24 = new Grid24[7];

        private TextView[] dayHeaders = new TextView[7];
        /// <summary>
        /// Filler in column 0 beneath the empty corner cell; it is re-spanned together with the day
        /// backgrounds.
        /// </summary>
        private View dayBackgroundEmptyHeader;

        /// <summary>
        /// Click and drop targets behind each day's whole-day items; their row span is stretched
        /// when the number of whole-day rows changes.
        /// </summary>
        private View[] wholeDayBackgrounds = new View[7];

        public WeekVM PageVM { get; private set; }

        public WeekView(Context context) : base(context) {
            Initialize();
        }

        public WeekView(Context context, IAttributeSet attrs)
            : base(context, attrs) {
            Initialize();
        }

        public WeekView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle) {
            Initialize();
        }

        private void Initialize() {
            // Inflating first puts the title views at the top, so the whole-day grid and the
            // scroll area added afterwards appear below them in this vertical layout.
            Inflate(Context, Resource.Layout.view_week_week, this);

            Orientation = Orientation.Vertical;

            txtWeekname = FindViewById<TextView>(Resource.Id.txt_weekname);
            txtWeekNumber = FindViewById<TextView>(Resource.Id.txt_weeknumber);
            // Runs before the scroll viewer is added, so the whole-day grid stays outside the
            // scrolling area, above the hours.
            wholeDaysGrid = CreateWholeDayGrid();

            scrollViewer24 = new ScrollViewer24(Context) {
                FillViewport = true
            };
            AddView(scrollViewer24, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

            // Holds the hour column and the seven day grids in the same eight columns as the
            // whole-day grid, all in row 0.
            Horizontal24GridLayout hoursDaysGrid = new Horizontal24GridLayout(Context, ColumnDefintions);
            scrollViewer24.AddView(hoursDaysGrid, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));

            grid24_hours = new Grid24(Context);
            hoursDaysGrid.AddViewInGrid(grid24_hours, 0, 0, 1, 1, MarginRight);

            grids24[0] = new Grid24(Context);
            hoursDaysGrid.AddViewInGrid(grids24[0], 0, 1, 1, 1, MarginRight);

            grids24[1] = new Grid24(Context);
            hoursDaysGrid.AddViewInGrid(grids24[1], 0, 2, 1, 1, MarginRight);

            grids24[2] = new Grid24(Context);
            hoursDaysGrid.AddViewInGrid(grids24[2], 0, 3, 1, 1, MarginRight);

            grids24[3] = new Grid24(Context);
            hoursDaysGrid.AddViewInGrid(grids24[3], 0, 4, 1, 1, MarginRight);

            grids24[4] = new Grid24(Context);
            hoursDaysGrid.AddViewInGrid(grids24[4], 0, 5, 1, 1, MarginRight);

            grids24[5] = new Grid24(Context);
            hoursDaysGrid.AddViewInGrid(grids24[5], 0, 6, 1, 1, MarginRight);

            grids24[6] = new Grid24(Context);
            hoursDaysGrid.AddViewInGrid(grids24[6], 0, 7, 1, 1, MarginRight);

            for (int i = 0; i < 7; i++) {
                // Copy of the loop variable: a C# for-loop variable is shared across iterations,
                // so capturing i directly would make every handler see 7.
                int column = i;
                grids24[i].OnHourClick += hour => OnDayHourClicked(column, hour);
                grids24[i].OnDrag += (view, dea, hour) => Grid24_OnDrag(column, view, dea, hour);
            }

            //day headers
            Color headerTextColor = DayVM.HeaderTextColor.ToPlatformColor();

            txtWeekname.SetTextColor(headerTextColor);
            txtWeekname.Click += (o, a) => {
                try {
                    OnTitleClicked();
                } catch (Exception e) {
                    GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
                }
            };

            txtWeekNumber.SetTextColor(headerTextColor);

            //hours
            grid24_hours.SetHours(WeekVM.Hours);

            scrollViewer24.ScrollToStartHourPreDraw();
        }

        private CustomGridLayout CreateWholeDayGrid() {
            // Builds children in a fixed order that RenderWholeDayCalendarItems relies on: the
            // corner cell, the filler, then a header and a background for each day, 16 children
            // before any item.
            wholeDaysGrid = new CustomGridLayout(Context, null, ColumnDefintions);
            // Height 0 is only a placeholder; SetWholeDaysGridHeight replaces it on the next
            // lines.
            AddView(wholeDaysGrid, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, 0));
            // Starts with two rows: row 0 for the day names and row 1 for whole-day items.
            SetWholeDaysGridRowCount(wholeDaysGrid, 2);
            SetWholeDaysGridHeight(wholeDaysGrid, 2);

            Color wholeDayBackgroundColor = ThemeController.Instance.ChromeTransparentBackgroundColor.ToPlatformColor();

            View emptyHeaderView = new View(Context);
            emptyHeaderView.SetBackgroundColor(wholeDayBackgroundColor);
            wholeDaysGrid.AddViewInGrid(emptyHeaderView, 0, 0, 1, 1, DayView.DayView.WholeDayAppointmentViewMargin);

            dayBackgroundEmptyHeader = new View(Context);
            dayBackgroundEmptyHeader.SetBackgroundColor(wholeDayBackgroundColor);
            wholeDaysGrid.AddViewInGrid(dayBackgroundEmptyHeader, 1, 0, 1, 1, DayView.DayView.WholeDayAppointmentViewMargin);

            for (int i = 0; i < 7; i++) {
                int column = i;

                TextView day = new TextView(Context);
                dayHeaders[i] = day;
                day.SetBackgroundColor(wholeDayBackgroundColor);
                day.Gravity = GravityFlags.Center;
                day.Click += (o, a) => {
                    try {
                        DayHeaderClick(column);
                    } catch (Exception e) {
                        GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
                    }
                };
                // (short)(i + 1) skips column 0, the hour-label column.
                wholeDaysGrid.AddViewInGrid(
                    day,
                    0,
                    (short)(i + 1),
                    1,
                    1,
                    DayView.DayView.WholeDayAppointmentViewMargin
                );

                View backgroundView = new View(Context);
                wholeDayBackgrounds[i] = backgroundView;

                backgroundView.SetBackgroundColor(wholeDayBackgroundColor);
                backgroundView.Click += (o, a) => {
                    try {
                        WholeDayClick(column);
                    } catch (Exception e) {
                        GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
                    }
                };
                backgroundView.Drag += (s, e) => {
                    WholeDayBackground_Drag(column, s, e);
                };
                wholeDaysGrid.AddViewInGrid(
                    backgroundView,
                    1,
                    (short)(i + 1),
                    1,
                    1,
                    DayView.DayView.WholeDayAppointmentViewMargin
                );
            }

            return wholeDaysGrid;
        }

        /// <summary>
        /// Row 0 gets the fixed sub-header height and every further row shares the rest equally;
        /// the column definitions are passed unchanged. newRowCount must be at least 1, since row 0
        /// is always written.
        /// </summary>
        private void SetWholeDaysGridRowCount(CustomGridLayout wholeDayGrid, int newRowCount) {
            RowDefinition[] defintions = new RowDefinition[newRowCount];
            defintions[0].Height = LayoutManager.SubHeaderHeight;

            for (int i = 1; i < newRowCount; i++) {
                defintions[i].Height = RowDefinition.Star;
            }

            wholeDayGrid.SetDefinitions(defintions, ColumnDefintions);
        }

        private void SetWholeDaysGridHeight(CustomGridLayout wholeDayGrid, int newRowCount) {
            // Example: with 3 rows the height is SubHeaderHeight plus 2 times WholeDayHeight, one
            // fixed header plus two item rows.
            int height = LayoutManager.SubHeaderHeight + ((newRowCount - 1) * DayView.DayView.WholeDayHeight);
            ViewGroup.LayoutParams layout = wholeDayGrid.LayoutParameters;
            layout.Height = height;
            wholeDayGrid.LayoutParameters = layout;
        }

        private void OnTitleClicked() {
            PageVM.OnTitleClickCommand();
        }

        private void WholeDayBackground_Drag(int column, object sender, DragEventArgs e) {
            // The callback gets the dropped data and a close action from DragHelper and forwards
            // them to the whole-day drop command of the day at this column.
            DragHelper.HandleDragEvent(sender, e, (onCloseAction, data) => {
                PageVM.Days[column].OnDropWholeDayCommand(data, onCloseAction);
            });
        }

        private void Grid24_OnDrag(int column, View sender, DragEventArgs dea, int hour) {
            DragHelper.HandleDragEvent(sender, dea, (onCloseAction, data) => {
                // hour comes from the Grid24 that raised OnDrag, so the drop targets that hour of
                // that day.
                PageVM.Days[column].OnDropHourCommand(data, onCloseAction, hour);
            });
        }

        private void OnDayHourClicked(int column, int hour) {
            PageVM.Days[column].OnClickHourCommand(hour);
        }

        private void DayHeaderClick(int column) {
            PageVM.Days[column].OnClickDayHeaderCommand();
        }

        private void WholeDayClick(int column) {
            PageVM.Days[column].OnClickWholeDayCommand();
        }

        /// <summary>
        /// Handlers from an earlier PageVM are not detached here, so Unbind has to run before a
        /// different week is bound, or changes on the old week would still redraw this view.
        /// </summary>
        public void Bind(WeekVM weekVM) {
            PageVM = weekVM;
            txtWeekname.Text = weekVM.WeekName;
            txtWeekNumber.Text = weekVM.WeekNumber;
            weekVM.PropertyChanged += WeekVM_PropertyChanged;

            // Renders once now; later changes arrive through WeekVM_PropertyChanged.
            RenderWholeDayCalendarItems(weekVM.WholeDayCalendarItems);
            grid24_hours.SetTimeTicker(weekVM.TimeTickerVM);

            // dayHeaders and grids24 hold seven entries, so Days is expected to have at most
            // seven.
            for (int i = 0; i < weekVM.Days.Count; i++) {
                WeekDayVM day = weekVM.Days[i];
                dayHeaders[i].Text = day.Name;
                dayHeaders[i].SetTextColor(day.DayHeaderTextColor.ToPlatformColor());
                day.PropertyChanged += WeekViewDay_PropertyChanged;
                grids24[i].SetTimeTicker(day.TimeTickerVM);

                // RenderHourCalendarItems picks its grid by the day's Column, not by i.
                RenderHourCalendarItems(day);
            }

            scrollViewer24.ScrollToStartHourPreDraw();
        }

        private void WeekVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            try {
                // Only whole-day item changes are handled here; hour items are handled per day by
                // WeekViewDay_PropertyChanged.
                if (e.PropertyName == nameof(WeekVM.WholeDayCalendarItems)) {
                    RenderWholeDayCalendarItems(PageVM.WholeDayCalendarItems);
                }
            } catch (Exception exception) {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exception);
            }
        }

        private void RenderWholeDayCalendarItems(List<WeekViewWholeDayCalendarItemVM> items) {
            //remove existing items
            int offsetStart = dayHeaders.Length + wholeDayBackgrounds.Length + 2;
            // Keeps the 16 fixed children from CreateWholeDayGrid (7 headers, 7 backgrounds, the
            // corner cell and the filler) and removes the item buttons after them. For example,
            // with 20 children, 4 are removed starting at index 16.
            wholeDaysGrid.RemoveViews(offsetStart, wholeDaysGrid.ChildCount - offsetStart);
            int rows = WeekVM.CalculateWholeDayRowCount(items);
            // Adds one row for the day-name header row 0.
            int wholeDayRowCount = rows + 1;
            SetWholeDaysGridHeight(wholeDaysGrid, wholeDayRowCount);

            // Rows are added before the backgrounds are stretched and removed only after they are
            // shrunk, so no background ever spans rows the grid does not define.
            if (wholeDayRowCount != wholeDaysGrid.RowDefinitions.Length) {
                if (wholeDayRowCount > wholeDaysGrid.RowDefinitions.Length) {
                    SetWholeDaysGridRowCount(wholeDaysGrid, wholeDayRowCount);
                }
                // The filler and backgrounds start at row 1 and span all item rows,
                // wholeDayRowCount - 1; with 3 rows they cover rows 1 and 2.
                wholeDaysGrid.SetViewPosition(dayBackgroundEmptyHeader, 1, 0, (short)(wholeDayRowCount - 1), 1, DayView.DayView.WholeDayAppointmentViewMargin);

                for(int i = 0; i < 7; i++) {
                    View wholeDayBackground = wholeDayBackgrounds[i];
                    wholeDaysGrid.SetViewPosition(wholeDayBackground, 1, (short)(i+1), (short)(wholeDayRowCount - 1), 1, DayView.DayView.WholeDayAppointmentViewMargin);
                }

                if (wholeDayRowCount < wholeDaysGrid.RowDefinitions.Length) {
                    SetWholeDaysGridRowCount(wholeDaysGrid, wholeDayRowCount);
                }
            }

            foreach (WeekViewWholeDayCalendarItemVM calendarItem in items) {
                var calendarItemVM = CalendarItemButton<WeekViewWholeDayCalendarItemVM>.Create(
                    Context,
                    calendarItem,
                    GravityFlags.Left | GravityFlags.CenterVertical,
                    1,
                    resourceStyle: Resource.Style.XCalendarApp_Text_WholeDayHappointment
                );

                // Row + 1 skips the header row and StartDay + 1 skips the hour column; an item
                // with StartDay 2 and NumberOfDays 3 covers columns 3 to 5.
                wholeDaysGrid.AddViewInGrid(
                    calendarItemVM,
                    (short)(calendarItem.Row + 1),
                    (short)(calendarItem.StartDay + 1),
                    1,
                    calendarItem.NumberOfDays,
                    DayView.DayView.WholeDayAppointmentViewMargin
                );
            }
        }

        private void WeekViewDay_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            if (e.PropertyName == nameof(WeekDayVM.HourCalendarItems)) {
                // sender is the WeekDayVM whose items changed; Bind subscribed each day to this
                // handler.
                RenderHourCalendarItems(sender as WeekDayVM);
            }
        }

        private void RenderHourCalendarItems(WeekDayVM weekDayVM) {
            int offsetIndex = weekDayVM.Column;
            Grid24 grid = grids24[offsetIndex];

            // Clears the grid and re-adds every item, so each change rebuilds that day's buttons
            // in full.
            grid.RemoveAllCalendarItems();

            foreach (DayViewCalendarItemVM calendarItem in weekDayVM.HourCalendarItems) {
                DayCalendarItemButton calendarItemVM = new DayCalendarItemButton(Context) {
                    CalendarItemVM = calendarItem
                };
                grid.AddView(calendarItemVM);
            }
        }

        public void Unbind() {
            // Does nothing before the first Bind.
            if (PageVM != null) {
                PageVM.PropertyChanged -= WeekVM_PropertyChanged;

                for (int i = 0; i < PageVM.Days.Count; i++) {
                    PageVM.Days[i].PropertyChanged -= WeekViewDay_PropertyChanged;
                }
            }
        }
    }
}
