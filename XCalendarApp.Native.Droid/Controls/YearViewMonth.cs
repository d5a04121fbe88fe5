/*
 * Grid view for one month of a year overview: a title row, a weekday header row and six week rows
 * of day numbers. Calendar items are painted as colored backgrounds across day cells. Bind shows
 * the title at once; on its first call it builds the header and day cells one second later on the
 * UI thread and then fills them, while later calls fill them immediately. Filling subscribes to
 * the view model's PropertyChanged so that CalendarItems changes repaint the backgrounds. Unbind
 * undoes that subscription and the current-day highlight, and item backgrounds come from a static
 * cache shared by every instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.UI.Droid.Util;
using PrideTia.Apps.Native.Droid.Util;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid;
using XCalendarApp.Native.Droid.Views;
using XCalendarApp.ViewModels.Views.YearView;

namespace Controls
{
    public class YearViewMonth : CustomGridLayout
    {
        /// <summary>
        /// Shape of one day cell's item background, meaning which ends of a multi-day bar are
        /// rounded.
        /// </summary>
        private enum CornerDef
        {
            None,
            Left,
            Right,
            LeftAndRight
        };
        /// <summary>
        /// Outer margin in pixels, 15dp on large devices and 5dp otherwise. It sizes the spare
        /// first column, the last column and the last row.
        /// </summary>
        private static int monthMargin = XCalendarApp.Native.Droid.LayoutManager.IsLargeDevice ? PixelHelper.DipToPixels(15) : PixelHelper.DipToPixels(5);

        /// <summary>
        /// Nine columns: column 0 holds week numbers or a margin, columns 1 to 7 hold the days, and
        /// column 8 is a margin. showWeekNr is false, so column 0 gets the margin width.
        /// </summary>
        private static ColumnDefinition[] ColumnDefintions = new ColumnDefinition[]
        {
            new ColumnDefinition() {Width = showWeekNr ? ColumnDefinition.Star : monthMargin},
            new ColumnDefinition() {Width = ColumnDefinition.Star},
            new ColumnDefinition() {Width = ColumnDefinition.Star},
            new ColumnDefinition() {Width = ColumnDefinition.Star},
            new ColumnDefinition() {Width = ColumnDefinition.Star},
            new ColumnDefinition() {Width = ColumnDefinition.Star},
            new ColumnDefinition() {Width = ColumnDefinition.Star},
            new ColumnDefinition() {Width = ColumnDefinition.Star},
            new ColumnDefinition() {Width = monthMargin}
        };

        /// <summary>
        /// Nine rows: the month header, the weekday header, six week rows and a bottom margin.
        /// </summary>
        private static RowDefinition[] RowDefintions = new RowDefinition[]
        {
            new RowDefinition() { Height = XCalendarApp.Native.Droid.LayoutManager.IsLargeDevice ? PixelHelper.DipToPixels(40) : PixelHelper.DipToPixels(20) }, //Month header
            new RowDefinition() { Height = RowDefinition.Star }, //Week header
            new RowDefinition() { Height = RowDefinition.Star },
            new RowDefinition() { Height = RowDefinition.Star },
            new RowDefinition() { Height = RowDefinition.Star },
            new RowDefinition() { Height = RowDefinition.Star },
            new RowDefinition() { Height = RowDefinition.Star },
            new RowDefinition() { Height = RowDefinition.Star },
            new RowDefinition() { Height = monthMargin }
        };

        /// <summary>
        /// Keyed by ARGB color and CornerDef and shared by all instances, so equal item shapes
        /// reuse one Drawable object across cells and months.
        /// </summary>
        static ConcurrentDictionary<(int, int), Drawable> cachedDrawables = new ConcurrentDictionary<(int, int), Drawable>();

        /// <summary>
        /// Controls both the width of column 0 and whether its week number cells are created and
        /// filled.
        /// </summary>
        static bool showWeekNr = false;

        Android.Graphics.Color chromeSignalBackgroundColor = YearViewMonthVM.SignalColor.ToPlatformColor();
        Android.Graphics.Color chromeTransparentBackgroundColor = YearViewMonthVM.ChromeTransparentBackgroundColor.ToPlatformColor();
        Android.Graphics.Color textColor = YearViewMonthVM.ChromeTextColor.ToPlatformColor();

        private YearViewMonthVM viewModel;
        private TextView monthName;
        private TextView[] weekDayHeaders;
        /// <summary>
        /// Indexed [week row 0..5][column 0..7]. Column 0 is only created when showWeekNr is set,
        /// so otherwise it stays null.
        /// </summary>
        private TextView[][] weeks;
        private int emptyChildCount;


        /// <summary>
        /// Only the month title is created here; the day cells wait for the first Bind.
        /// </summary>
        public YearViewMonth(Context context) : base(context, RowDefintions, ColumnDefintions)
        {
            Initialize();
        }

        private void Initialize()
        {
            CreateView();
        }

        private void CreateView()
        {

            SetBackgroundColor(chromeTransparentBackgroundColor);

            Click += YearViewMonth_Click;

            monthName = new TextView(Context);
            monthName.SetTextColor(textColor);
            if (XCalendarApp.Native.Droid.LayoutManager.IsLargeDevice)
                monthName.SetTextSize(ComplexUnitType.Sp, 16);
            monthName.Gravity = Android.Views.GravityFlags.CenterVertical | Android.Views.GravityFlags.Left;



            // The title goes in row 0, starting at the first day column.
            AddViewInGrid(monthName, 0, 1, 1, 7);
        }

        private void InitializeDays()
        {
            weekDayHeaders = new TextView[7];
            for (int i = 0; i < weekDayHeaders.Length; i++)
            {
                var weekDayHeader = new TextView(Context);
                weekDayHeader.SetTextColor(textColor);
                weekDayHeader.SetTextSize(ComplexUnitType.Px, LayoutManager.AppointmentTextSize);
                weekDayHeader.Gravity = Android.Views.GravityFlags.Center;

                weekDayHeaders[i] = weekDayHeader;


                // Headers occupy row 1, columns 1 to 7.
                AddViewInGrid(weekDayHeader, 1, (short)(i + 1));
            }

            weeks = new TextView[6][];
            for (int i = 0; i < weeks.Length; i++)
            {
                var days = new TextView[8];
                weeks[i] = days;

                for (int j = 0; j < days.Length; j++)
                    if (j > 0 || showWeekNr) //Show week number cell?
                    {
                        var textView = new TextView(Context);
                        textView.SetTextColor(textColor);
                        textView.SetTextSize(ComplexUnitType.Px, LayoutManager.AppointmentTextSize);
                        textView.Gravity = Android.Views.GravityFlags.Center;
                        textView.SetLines(1);

                        days[j] = textView;

                        // Week i lands in grid row i+2, below the two header rows, and array index
                        // j equals the grid column.
                        AddViewInGrid(textView, (short)(i + 2), (short)j);
                    }

            }

            emptyChildCount = this.ChildCount;
        }

        /// <summary>
        /// Needs Bind to have set viewModel first.
        /// </summary>
        private void YearViewMonth_Click(object sender, EventArgs e)
        {
            try
            {
                viewModel.OnMonthSelectedCommand();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        /// <summary>
        /// Runs the action after ms milliseconds on this view's UI message queue. Exceptions from
        /// it go to the fatal handler, since nothing else catches them there.
        /// </summary>
        private void DelayedActionOnGui(int ms, Action a)
        {
            PostDelayed(() =>
            {
                try
                {
                    a();
                }
                catch (Exception ex)
                {
                    GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                }
            }, ms);
        }

        /// <summary>
        /// Per-instance flag, so only the first Bind on each view defers cell creation.
        /// </summary>
        bool firstStartup = true;
        public void Bind(YearViewMonthVM monthVM)
        {
            viewModel = monthVM;
            monthName.Text = monthVM.Title;

            if (firstStartup)
            {
                firstStartup = false;
                // The deferred action reads viewModel when it runs, so it binds whatever model the
                // latest Bind set. A Bind called within that second finds weekDayHeaders null, and
                // its BindDetails call changes nothing beyond the title.
                DelayedActionOnGui(1000, () => {
                    InitializeDays();
                    BindDetails(true);
                });
            }
            else
            {
                BindDetails(false);
            }

        }
        /// <summary>
        /// Does nothing until InitializeDays has created the cells. It fills the header texts and
        /// the six weeks' day texts, colors the current day when this is the current month, and
        /// then subscribes and paints the items.
        /// </summary>
        private void BindDetails(bool firstTime)
        {
            if (weekDayHeaders != null)
            {
                //Bind childs
                //First row is days of week
                weekDayHeaders[0].Text = viewModel.WeekHeaderDescription.FirstDayOfWeek;
                weekDayHeaders[1].Text = viewModel.WeekHeaderDescription.SecondDayOfWeek;
                weekDayHeaders[2].Text = viewModel.WeekHeaderDescription.ThirdDayOfWeek;
                weekDayHeaders[3].Text = viewModel.WeekHeaderDescription.FourthDayOfWeek;
                weekDayHeaders[4].Text = viewModel.WeekHeaderDescription.FifthDayOfWeek;
                weekDayHeaders[5].Text = viewModel.WeekHeaderDescription.SixthDayOfWeek;
                weekDayHeaders[6].Text = viewModel.WeekHeaderDescription.SeventhDayOfWeek;

                // Reads six weeks from the view model; each week's GetDayText(0..6) fills columns
                // 1 to 7.
                for (int i = 0; i < 6; i++)
                {
                    var week = viewModel.Weeks[i];
                    var views = weeks[i];

                    //First column contains week number
                    if (showWeekNr)
                        views[0].Text = week.WeekNumber;

                    views[1].Text = week.GetDayText(0);
                    views[2].Text = week.GetDayText(1);
                    views[3].Text = week.GetDayText(2);
                    views[4].Text = week.GetDayText(3);
                    views[5].Text = week.GetDayText(4);
                    views[6].Text = week.GetDayText(5);
                    views[7].Text = week.GetDayText(6);
                }

                if (viewModel.CurrentMonth)
                    SetCurrentDayColor(chromeSignalBackgroundColor);

                BindCalendarItems(firstTime);
            }
        }

        /// <summary>
        /// Adds a handler on every call, so Unbind must run before the next Bind to avoid stacking
        /// duplicate handlers on the same model.
        /// </summary>
        private void BindCalendarItems(bool firstTime)
        {
            ((PrideTia.Apps.ViewModels.Common.BindableBase)viewModel).PropertyChanged += MonthVM_PropertyChanged;

            RenderCalendarItems(viewModel.CalendarItems, firstTime);
        }

        /// <summary>
        /// GetCurrentMonth gives an optional (week row, weekday index) pair. For example, (2, 3)
        /// colors weekDayHeaders[3] and weeks[2][4], because the day column is shifted by one past
        /// column 0.
        /// </summary>
        private void SetCurrentDayColor(Color color)
        {
            var point = viewModel.GetCurrentMonth();
            if (point != null && weekDayHeaders != null)
            {
                weekDayHeaders[point.Value.Item2].SetTextColor(color);

                if (showWeekNr)
                    weeks[point.Value.Item1][0].SetTextColor(color);
                weeks[point.Value.Item1][(point.Value.Item2 + 1)].SetTextColor(color);
            }
        }

        private void MonthVM_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // Only CalendarItems changes trigger a repaint; other properties are ignored.
                if (e.PropertyName == nameof(YearViewMonthVM.CalendarItems))
                {
                    RenderCalendarItems(viewModel.CalendarItems, false);
                }
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        /// <summary>
        /// Builds a one-layer LayerDrawable over a PaintDrawable of the color. Every shape is inset
        /// YearViewMargin from the top. Right and LeftAndRight are also inset from the right,
        /// leaving space after an item's last cell. Left, Right and LeftAndRight set corner radii,
        /// while None keeps square corners.
        /// </summary>
        private Drawable GetBackground(Color color, CornerDef cornerDef)
        {
            var key = (color.ToArgb(), (int)cornerDef);

            return cachedDrawables.GetOrAdd(key, (tuple) =>
            {
                var paintDrawable = new PaintDrawable(color);

                var layerDrawable = new LayerDrawable(new Drawable[] { paintDrawable });

                switch (cornerDef)
                {
                    case CornerDef.None:
                        layerDrawable.SetLayerInset(0, 0, XCalendarApp.Native.Droid.LayoutManager.YearViewMargin, 0, 0);
                        break;
                    case CornerDef.Left:
                        paintDrawable.SetCornerRadii(XCalendarApp.Native.Droid.LayoutManager.AppointmentCornerRadius, 0, 0, XCalendarApp.Native.Droid.LayoutManager.AppointmentCornerRadius);
                        layerDrawable.SetLayerInset(0, 0, XCalendarApp.Native.Droid.LayoutManager.YearViewMargin, 0, 0);
                        break;
                    case CornerDef.Right:
                        paintDrawable.SetCornerRadii(0, XCalendarApp.Native.Droid.LayoutManager.AppointmentCornerRadius, XCalendarApp.Native.Droid.LayoutManager.AppointmentCornerRadius, 0);
                        layerDrawable.SetLayerInset(0, 0, XCalendarApp.Native.Droid.LayoutManager.YearViewMargin, XCalendarApp.Native.Droid.LayoutManager.YearViewMargin, 0);
                        break;
                    case CornerDef.LeftAndRight:
                        paintDrawable.SetCornerRadius(XCalendarApp.Native.Droid.LayoutManager.AppointmentCornerRadius);
                        layerDrawable.SetLayerInset(0, 0, XCalendarApp.Native.Droid.LayoutManager.YearViewMargin, XCalendarApp.Native.Droid.LayoutManager.YearViewMargin, 0);
                        break;
                }

                return layerDrawable;
            })!;
        }

        /// <summary>
        /// firstTime skips the clearing because the cells are new and have no background. Each item
        /// covers NumberOfDays cells from column StartDay+1 in its week row and must fit within
        /// columns 1 to 7.
        /// </summary>
        private void RenderCalendarItems(List<YearViewCalendarItemVM> calendarItems, bool firstTime)
        {
            if (!firstTime)
            {
                //Clear previous drawables
                for (int week = 0; week < 6; week++)
                    for (int dayOfWeek = 1; dayOfWeek < 8; dayOfWeek++)
                        weeks[week][dayOfWeek].Background = null;
            }

            foreach (var item in calendarItems)
            {
                var row = item.Row;
                var startColumn = item.StartDay + 1;

                var color = CalendarItemColorHelper.GetColor(item.Color, item.RsvpStatus, 150);

                for (int i = 0; i < item.NumberOfDays; i++)
                {
                    // For example, StartDay 2 with NumberOfDays 3 fills columns 3, 4 and 5 with
                    // Left, None and Right shapes; a one-day item gets LeftAndRight.
                    var cornerDef = CornerDef.LeftAndRight;
                    if (item.NumberOfDays > 1)
                    {
                        if (i == 0)
                            cornerDef = CornerDef.Left;
                        else if (i == item.NumberOfDays - 1)
                            cornerDef = CornerDef.Right;
                        else
                            cornerDef = CornerDef.None;
                    }

                    var background = GetBackground(color, cornerDef);

                    weeks[row][i + startColumn].SetBackgroundDrawableExt(background);
                }
            }
        }

        /// <summary>
        /// Requires a prior Bind. Restores the normal text color on the current day before
        /// detaching the handler added by BindCalendarItems.
        /// </summary>
        public void Unbind()
        {
            if (viewModel.CurrentMonth)
                SetCurrentDayColor(textColor);

            ((PrideTia.Apps.ViewModels.Common.BindableBase)viewModel).PropertyChanged -= MonthVM_PropertyChanged;
        }

    }
}
