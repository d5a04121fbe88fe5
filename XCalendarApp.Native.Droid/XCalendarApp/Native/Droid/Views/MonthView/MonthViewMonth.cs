/*
 * Lays out one month page as a grid: a title row with the month name, a row of weekday names, and
 * six week rows, each filled by a MonthViewWeek. The constructor sets up the column and row
 * definitions and creates every child view once. Bind then fills the labels from a MonthVM and
 * hands each week row its MonthWeekVM, collapsing rows whose week is null. Unbind detaches the
 * week rows from their view models so the page can be bound to another month. Clicks on the title
 * go to the bound view model's title command.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Widget;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.UI.Droid.Util;
using Controls;
using PrideTia.Apps.Native.Droid.Util;
using System;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.ContentView;
using XCalendarApp.ViewModels.Views.MonthView;

namespace XCalendarApp.Native.Droid.Views.MonthView
{
    public class MonthViewMonth : CustomGridLayout, IContentPageView<MonthVM>
    {
        /// <summary>
        /// Set only by Bind. The title click handler reads it, so a click before the first Bind
        /// finds it null.
        /// </summary>
        public MonthVM PageVM { get; private set; }

        /// <summary>
        /// Column 0 holds the week numbers, and columns 1–7 are the seven days, which share the
        /// remaining width equally. MonthViewWeek uses the same layout, so its day cells line up
        /// under the weekday names. The array is static, so the width set in the constructor
        /// applies to every instance.
        /// </summary>
        private static readonly ColumnDefinition[] ColumnDefintions = new ColumnDefinition[]
        {
            new () { Width = LayoutManager.LeftContentMarginWidth },
            new () { Width = ColumnDefinition.Star },
            new () { Width = ColumnDefinition.Star },
            new () { Width = ColumnDefinition.Star },
            new () { Width = ColumnDefinition.Star },
            new () { Width = ColumnDefinition.Star },
            new () { Width = ColumnDefinition.Star },
            new () { Width = ColumnDefinition.Star },
        };

        /// <summary>
        /// Row 0 is the month title, row 1 the weekday names, and rows 2–7 the six weeks. SetWeek
        /// changes a week row's height between Star and 0.
        /// </summary>
        private RowDefinition[] RowDefintions = new RowDefinition[]
        {
            new () { Height = LayoutManager.TitleHeight },
            new () { Height = LayoutManager.SubtitleHeight },
            new () { Height = RowDefinition.Star },
            new () { Height = RowDefinition.Star },
            new () { Height = RowDefinition.Star },
            new () { Height = RowDefinition.Star },
            new () { Height = RowDefinition.Star },
            new () { Height = RowDefinition.Star },
        };

        private static readonly ViewMargin WeekMargin = new()
        {
            Bottom = LayoutManager.Size1dp,
        };

        private static readonly ViewMargin MonthWeekDayTextMargin = new ViewMargin()
        {
            Left = LayoutManager.MonthWeekDayTextMarginLeft,
            Bottom = LayoutManager.IsLargeDevice ? PixelHelper.DipToPixels(2) : 0,
        };

        private static readonly ViewMargin TitleMargin = new()
        {
            Left = 75.DipToPixels(),
        };

        public MonthViewMonth(Context context) : base(context, null, null)
        {
            // Collapses the week-number column to zero width when week numbers are hidden. It is
            // set before SetDefinitions receives the array.
            ColumnDefintions[0].Width = MonthVM.ShowWeekNumbers ? LayoutManager.LeftContentMarginWidth : 0;
            SetDefinitions(RowDefintions, ColumnDefintions);

            Initialize();
        }

        private Color headerTextColor;

        /// <summary>
        /// The header color is read first because CreateMonthName and CreateWeekDay apply it to
        /// each label they build. All children are added to the grid here, once; Bind later changes
        /// only their text and week data.
        /// </summary>
        private void Initialize()
        {
            headerTextColor = MonthVM.HeaderTextColor.ToPlatformColor();
            txtMonthName = CreateMonthName();
            txtWeekDay1 = CreateWeekDay(0);
            txtWeekDay2 = CreateWeekDay(1);
            txtWeekDay3 = CreateWeekDay(2);
            txtWeekDay4 = CreateWeekDay(3);
            txtWeekDay5 = CreateWeekDay(4);
            txtWeekDay6 = CreateWeekDay(5);
            txtWeekDay7 = CreateWeekDay(6);

            week1 = CreateWeek(0);
            week2 = CreateWeek(1);
            week3 = CreateWeek(2);
            week4 = CreateWeek(3);
            week5 = CreateWeek(4);
            week6 = CreateWeek(5);

            txtMonthName.Click += (o, a) =>
            {
                // Exceptions from the command go to the global handler instead of escaping the
                // click callback.
                try {
                    OnTitleClicked();
                } catch (Exception ex) {
                    GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                }
            };
        }

        private TextView txtMonthName;
        private TextView txtWeekDay1;
        private TextView txtWeekDay2;
        private TextView txtWeekDay3;
        private TextView txtWeekDay4;
        private TextView txtWeekDay5;
        private TextView txtWeekDay6;
        private TextView txtWeekDay7;

        private TextView CreateMonthName()
        {
            TextView textView = new(Context);
            textView.SetTextAppearanceExt(Context, Android.Resource.Style.TextAppearanceLarge);
            textView.SetTextColor(headerTextColor);
            textView.Gravity = Android.Views.GravityFlags.Bottom;
            // Row 0, spanning all eight columns and indented by TitleMargin.
            AddViewInGrid(textView, 0, 0, 1, 8, TitleMargin);
            return textView;
        }

        private TextView CreateWeekDay(int i)
        {
            TextView textView = new(Context);
            textView.SetTextAppearanceExt(Context, Android.Resource.Style.TextAppearanceSmall);
            textView.SetTextColor(headerTextColor);
            textView.Gravity = Android.Views.GravityFlags.Bottom;
            // Day i goes in row 1, column i + 1, because column 0 is the week-number column. For
            // example, i = 0 lands in column 1.
            AddViewInGrid(textView, 1, (short)(i + 1), 1, 1, MonthWeekDayTextMargin);
            return textView;
        }

        private MonthViewWeek CreateWeek(int i)
        {
            MonthViewWeek monthViewWeek = new(Context);
            // Week i takes row i + 2, below the title and weekday rows. It spans all eight
            // columns, so the week's own week-number column lines up with column 0.
            AddViewInGrid(monthViewWeek, (short)(i + 2), 0, 1, 8, WeekMargin);
            return monthViewWeek;
        }

        private MonthViewWeek week1;
        private MonthViewWeek week2;
        private MonthViewWeek week3;
        private MonthViewWeek week4;
        private MonthViewWeek week5;
        private MonthViewWeek week6;

        private void OnTitleClicked()
        {
            PageVM.OnTitleClickCommand();
        }

        /// <summary>
        /// Needs monthVM.Weeks to hold at least six entries, since SetWeek indexes 0 through 5.
        /// Entries may be null.
        /// </summary>
        public void Bind(MonthVM monthVM)
        {
            this.PageVM = monthVM;

            txtMonthName.Text = monthVM.MonthName.MakeLtr();
            txtWeekDay1.Text = monthVM.WeekHeaderDescription.FirstDayOfWeek;
            txtWeekDay2.Text = monthVM.WeekHeaderDescription.SecondDayOfWeek;
            txtWeekDay3.Text = monthVM.WeekHeaderDescription.ThirdDayOfWeek;
            txtWeekDay4.Text = monthVM.WeekHeaderDescription.FourthDayOfWeek;
            txtWeekDay5.Text = monthVM.WeekHeaderDescription.FifthDayOfWeek;
            txtWeekDay6.Text = monthVM.WeekHeaderDescription.SixthDayOfWeek;
            txtWeekDay7.Text = monthVM.WeekHeaderDescription.SeventhDayOfWeek;

            SetWeek(week1, monthVM, 0);
            SetWeek(week2, monthVM, 1);
            SetWeek(week3, monthVM, 2);
            SetWeek(week4, monthVM, 3);
            SetWeek(week5, monthVM, 4);
            SetWeek(week6, monthVM, 5);
        }

        /// <summary>
        /// Only the week rows hold event subscriptions, so only they are detached. PageVM and the
        /// label texts keep their values.
        /// </summary>
        public void Unbind()
        {
            this.week1.Unbind();
            this.week2.Unbind();
            this.week3.Unbind();
            this.week4.Unbind();
            this.week5.Unbind();
            this.week6.Unbind();
        }

        private void SetWeek(MonthViewWeek weekView, MonthVM monthVM, int rowIndex)
        {
            // A null week is still passed to BindWeek, which drops that week view's old
            // subscription and returns.
            MonthWeekVM weekVM = monthVM.Weeks[rowIndex];
            weekView.BindWeek(weekVM);

            // A missing week collapses its row. For example, Weeks[5] == null sets row 7 to height
            // 0.
            int rowHeight = weekVM != null ? RowDefinition.Star : 0;

            // Offset by 2 for the title and weekday rows. Layout is requested only when the height
            // actually changes, so rebinding to a month with the same shape avoids an extra layout
            // pass.
            if (this.RowDefinitions[rowIndex + 2].Height != rowHeight)
            {
                this.RowDefinitions[rowIndex + 2].Height = rowHeight;
                this.RequestLayout();
            }
        }
    }
}
