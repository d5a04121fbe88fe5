/*
 * Compact month grid for the week view: a title row, a weekday header row and six week rows of day
 * labels, laid out in a custom grid of nine rows by nine columns. The constructor builds every
 * TextView once, and Bind then only writes the month title, header names, day texts and day colors
 * from a WeekMonthVM. Column 0 is either a week-number column or a margin, columns 1 to 7 hold the
 * days, and the last column and row are margins. Clicking the grid sends the month-selected
 * command to the bound view model.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.UI.Droid.Util;
using PrideTia.Apps.Native.Droid.Util;
using XCalendarApp.ViewModels.Views.WeekView2;

namespace XCalendarApp.Native.Droid.Views.WeekView2
{
    public class WeekViewMonth : global::Controls.CustomGridLayout
    {
        private WeekMonthVM viewModel;

        private TextView monthName;
        private TextView[] weekDayHeaders;
        private TextView[][] weeks;

        /// <summary>
        /// Read once per instance and used for the title and every label; the per-day colors set in
        /// Bind replace it on the day cells.
        /// </summary>
        private Android.Graphics.Color textColor = WeekMonthVM.ChromeTextColor.ToPlatformColor();


        /// <summary>
        /// The static row and column definitions go to the base grid, so every month view shares
        /// one layout.
        /// </summary>
        public WeekViewMonth(Context context) : base(context, RowDefintions, ColumnDefintions)
        {
            Initialize();
        }

        private void Initialize()
        {
            CreateView();
            InitializeDays();
        }

        /// <summary>
        /// Margin used for the right column, the bottom row and, while week numbers are off, column
        /// 0: 15 dip on large devices and 5 dip otherwise, converted to pixels once.
        /// </summary>
        static int monthMargin = LayoutManager.IsLargeDevice ? PixelHelper.DipToPixels(15) : PixelHelper.DipToPixels(5);

        /// <summary>
        /// Columns: 0 holds week numbers or a margin, 1 to 7 hold the days of the week, and 8 is a
        /// right margin.
        /// </summary>
        static global::Controls.ColumnDefinition[] ColumnDefintions = new global::Controls.ColumnDefinition[]
        {
            new global::Controls.ColumnDefinition{ Width = showWeekNr ? global::Controls.ColumnDefinition.Star : monthMargin },
            new global::Controls.ColumnDefinition{ Width = global::Controls.ColumnDefinition.Star },
            new global::Controls.ColumnDefinition{ Width = global::Controls.ColumnDefinition.Star },
            new global::Controls.ColumnDefinition{ Width = global::Controls.ColumnDefinition.Star },
            new global::Controls.ColumnDefinition{ Width = global::Controls.ColumnDefinition.Star },
            new global::Controls.ColumnDefinition{ Width = global::Controls.ColumnDefinition.Star },
            new global::Controls.ColumnDefinition{ Width = global::Controls.ColumnDefinition.Star },
            new global::Controls.ColumnDefinition{ Width = global::Controls.ColumnDefinition.Star },
            new global::Controls.ColumnDefinition{ Width = monthMargin },
        };

        /// <summary>
        /// Rows: 0 holds the month title (40 dip on large devices, 20 otherwise), 1 the weekday
        /// headers, 2 to 7 the six weeks, and 8 a bottom margin.
        /// </summary>
        private static global::Controls.RowDefinition[] RowDefintions = new []
        {
            new global::Controls.RowDefinition{ Height = LayoutManager.IsLargeDevice ? PixelHelper.DipToPixels(40) : PixelHelper.DipToPixels(20) },
            new global::Controls.RowDefinition{ Height = global::Controls.RowDefinition.Star },
            new global::Controls.RowDefinition{ Height = global::Controls.RowDefinition.Star },
            new global::Controls.RowDefinition{ Height = global::Controls.RowDefinition.Star },
            new global::Controls.RowDefinition{ Height = global::Controls.RowDefinition.Star },
            new global::Controls.RowDefinition{ Height = global::Controls.RowDefinition.Star },
            new global::Controls.RowDefinition{ Height = global::Controls.RowDefinition.Star },
            new global::Controls.RowDefinition{ Height = global::Controls.RowDefinition.Star },
            new global::Controls.RowDefinition{ Height = monthMargin },
        };

        /// <summary>
        /// Static initializers run in textual order, so ColumnDefintions reads this field before
        /// this line runs and sees false either way today; setting true here alone would add
        /// week-number labels while column 0 kept its margin width.
        /// </summary>
        private static bool showWeekNr = false;

        private void CreateView()
        {
            // default background
            this.SetBackgroundColor(BraneLin.Apps.UI.Droid.Util.ColorExtensions.ToPlatformColor(global::XCalendarApp.ViewModels.Views.WeekView2.WeekMonthVM.ChromeTransparentBackgroundColor));
            
            // month label
            this.Click += WeekMonth_Click;

            this.monthName = new TextView(Context);
            this.monthName.SetTextColor(textColor);

            // larger text size on larger devices
            if (LayoutManager.IsLargeDevice)
            {
                monthName.SetTextSize(Android.Util.ComplexUnitType.Sp , 16);
            }

            this.monthName.Gravity = GravityFlags.Center | GravityFlags.Left;
            // The title sits in row 0 starting at column 1; the trailing 1 and 7 match one row and
            // the seven day columns.
            this.AddViewInGrid(this.monthName, 0, 1, 1, 7);
        }

        private void InitializeDays()
        {
            // day header labels
            weekDayHeaders = new TextView[7];
            // Header labels go in row 1 at columns 1 to 7, so header i sits above grid column i +
            // 1.
            for (int i = 0; i < weekDayHeaders.Length; i++)
            {
                TextView day = new TextView(Context);
                day.SetTextColor(textColor);
                day.SetTextSize(Android.Util.ComplexUnitType.Px, LayoutManager.AppointmentTextSize);
                day.Gravity = GravityFlags.Center;
                this.weekDayHeaders[i] = day;
                this.AddViewInGrid(day, 1, (short) (1 + i));
            }

            // day labels
            this.weeks = new TextView[6][];
            for (int week = 0; week < this.weeks.Length; week++)
            {
                // Eight slots per week so that the slot index equals the grid column; slot 0 is
                // the week number and stays null unless showWeekNr is set.
                TextView[] weekRows = new TextView[8];
                this.weeks[week] = weekRows;

                for (int i = 0; i < weekRows.Length; i++)
                {
                    if (i > 0 || showWeekNr)
                    {
                        TextView day = new TextView(Context);
                        day.SetTextColor(textColor);
                        day.SetTextSize(Android.Util.ComplexUnitType.Px, LayoutManager.AppointmentTextSize);
                        day.Gravity = GravityFlags.Center;
                        day.SetLines(1);
                        weekRows[i] = day;
                        // Week w goes to grid row 2 + w, so the sixth week (w = 5) lands in row 7,
                        // just above the bottom margin.
                        this.AddViewInGrid(day, (short)(2 + week), (short)i);
                    }
                }
            }
        }

        private void WeekMonth_Click(object sender, EventArgs e)
        {
            try
            {
                // The null-conditional call makes clicks before the first Bind do nothing.
                viewModel?.OnMonthSelectedCommand();
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }

        /// <summary>
        /// Bind data to UI.
        /// </summary>
        /// <param name="weekMonthVM"></param>
        public void Bind(WeekMonthVM weekMonthVM)
        {
            this.viewModel = weekMonthVM;
            this.monthName.Text = weekMonthVM.Title;
            BindDetails();
        }

        /// <summary>
        /// Needs viewModel.Weeks to hold at least six weeks, each with seven Day texts and seven
        /// DayColor entries. Day[i] and DayColor[i] go to slot i + 1 because slot 0 is the
        /// week-number column, so Day[6] lands in column 7.
        /// </summary>
        private void BindDetails()
        {
            // InitializeDays sets weekDayHeaders in the constructor, so once construction has
            // finished this check passes.
            if (this.weekDayHeaders != null)
            {
                this.weekDayHeaders[0].Text = this.viewModel.WeekHeaderDescription.FirstDayOfWeek;
                this.weekDayHeaders[1].Text = this.viewModel.WeekHeaderDescription.SecondDayOfWeek;
                this.weekDayHeaders[2].Text = this.viewModel.WeekHeaderDescription.ThirdDayOfWeek;
                this.weekDayHeaders[3].Text = this.viewModel.WeekHeaderDescription.FourthDayOfWeek;
                this.weekDayHeaders[4].Text = this.viewModel.WeekHeaderDescription.FifthDayOfWeek;
                this.weekDayHeaders[5].Text = this.viewModel.WeekHeaderDescription.SixthDayOfWeek;
                this.weekDayHeaders[6].Text = this.viewModel.WeekHeaderDescription.SeventhDayOfWeek;

                for (int week = 0; week < 6; week++)
                {
                    var weekVM = this.viewModel.Weeks[week];

                    TextView[] weekRow = this.weeks[week];
                    // weekRow[0] exists only when showWeekNr is true, so it is written only then.
                    if (showWeekNr)
                    {
                        weekRow[0].Text = weekVM.WeekNumber;
                    }
                    weekRow[1].Text = weekVM.Day[0];
                    weekRow[2].Text = weekVM.Day[1];
                    weekRow[3].Text = weekVM.Day[2];
                    weekRow[4].Text = weekVM.Day[3];
                    weekRow[5].Text = weekVM.Day[4];
                    weekRow[6].Text = weekVM.Day[5];
                    weekRow[7].Text = weekVM.Day[6];

                    weekRow[1].SetTextColor(weekVM.DayColor[0].ToPlatformColor());
                    weekRow[2].SetTextColor(weekVM.DayColor[1].ToPlatformColor());
                    weekRow[3].SetTextColor(weekVM.DayColor[2].ToPlatformColor());
                    weekRow[4].SetTextColor(weekVM.DayColor[3].ToPlatformColor());
                    weekRow[5].SetTextColor(weekVM.DayColor[4].ToPlatformColor());
                    weekRow[6].SetTextColor(weekVM.DayColor[5].ToPlatformColor());
                    weekRow[7].SetTextColor(weekVM.DayColor[6].ToPlatformColor());
                }
            }
        }

        /// <summary>
        /// Empty because Bind subscribes to nothing, so there is nothing to detach.
        /// </summary>
        public void Unbind()
        {
           
        }
    }
}
