/*
 * Builds one month page of the list view's month pager as a grid with a month-name title row, a
 * half-height spacer row, a row of seven weekday headers over a tinted chrome band, and six week
 * rows. All child views are created once, in the constructor. Bind fills in the texts and hands
 * each week view model to its row, collapsing any row whose week is null. Unbind releases the six
 * week views so the page can be reused.
 */
using Android.Content;
using AndroidX.ViewPager.Widget;
using XCalendarApp.ViewModels.Views.ListView.Months;
using XCalendarApp.Native.Droid.Views.ContentView;
using Android.Widget;
using PrideTia.Apps.Native.Droid.Util;
using Controls;
using Android.Views;
using Color = Android.Graphics.Color;
using BraneLin.Apps.UI.Droid.Util;
using XCalendarApp.ViewModels.Views.ListView;
using XCalendarApp.Native.Droid.Util;

namespace XCalendarApp.Native.Droid.Views.ListV
{
    public class ListMonthViewMonth : CustomGridLayout, IContentPageView<ListMonthVM>
    {
        private Color headerTextColor;
        private Color backgroundChromeColor;
        private Color chromeTextColor;

        private TextView txtMonthName;
        private TextView txtWeekDay1;
        private TextView txtWeekDay2;
        private TextView txtWeekDay3;
        private TextView txtWeekDay4;
        private TextView txtWeekDay5;
        private TextView txtWeekDay6;
        private TextView txtWeekDay7;
        private ListMonthViewWeek week1;
        private ListMonthViewWeek week2;
        private ListMonthViewWeek week3;
        private ListMonthViewWeek week4;
        private ListMonthViewWeek week5;
        private ListMonthViewWeek week6;

        /// <summary>
        /// Static and shared by every instance; it shifts the month name 75dp in from the left
        /// edge.
        /// </summary>
        private static readonly ViewMargin TitleMargin = new() { Left = PixelHelper.DipToPixels(75) };

        /// <summary>
        /// The star gutters at columns 0 and 9 centre the eight fixed-width columns. Column 1 is
        /// the week-number column and columns 2 to 8 hold the seven weekdays. The constructor
        /// rewrites column 1's Width on this static array.
        /// </summary>
        private static readonly ColumnDefinition[] ColumnDefintions = new ColumnDefinition[]
        {
            new ColumnDefinition() { Width = ColumnDefinition.Star },
            new ColumnDefinition() { Width = LayoutManager.ListViewMonthColumnWidth },
            new ColumnDefinition() { Width = LayoutManager.ListViewMonthColumnWidth },
            new ColumnDefinition() { Width = LayoutManager.ListViewMonthColumnWidth },
            new ColumnDefinition() { Width = LayoutManager.ListViewMonthColumnWidth },
            new ColumnDefinition() { Width = LayoutManager.ListViewMonthColumnWidth },
            new ColumnDefinition() { Width = LayoutManager.ListViewMonthColumnWidth },
            new ColumnDefinition() { Width = LayoutManager.ListViewMonthColumnWidth },
            new ColumnDefinition() { Width = LayoutManager.ListViewMonthColumnWidth },
            new ColumnDefinition() { Width = ColumnDefinition.Star },
        };

        public ListMonthVM PageVM { get; private set; }

        /// <summary>
        /// Row 0 holds the title, row 1 is the spacer, row 2 holds the weekday headers and rows 3
        /// to 8 hold the six weeks. SetWeek later sets rows 3 to 8 to zero height or back to star
        /// height through the base RowDefinitions.
        /// </summary>
        private RowDefinition[] RowDefintions = new RowDefinition[]
        {
            new RowDefinition() { Height = LayoutManager.TitleHeight },
            new RowDefinition() { Height = LayoutManager.SubtitleHeight / 2 },
            new RowDefinition() { Height = LayoutManager.SubHeaderHeight },
            new RowDefinition() { Height = RowDefinition.Star },
            new RowDefinition() { Height = RowDefinition.Star },
            new RowDefinition() { Height = RowDefinition.Star },
            new RowDefinition() { Height = RowDefinition.Star },
            new RowDefinition() { Height = RowDefinition.Star },
            new RowDefinition() { Height = RowDefinition.Star }
        };

        public ListMonthViewMonth(Context context) : base(context)
        {
            // Hiding week numbers collapses column 1 to zero width, and the two star gutters
            // absorb the freed space. This must run before SetDefinitions.
            ColumnDefintions[1].Width = ListMonthVM.ShowWeekNumbers ? LayoutManager.ListViewMonthColumnWidth : 0;

            SetDefinitions(RowDefintions, ColumnDefintions);

            // Runs after SetDefinitions because every creator places its view with AddViewInGrid.
            Initialize();
        }

        private void Initialize()
        {
            // headerTextColor has to be set before CreateMonthName reads it.
            backgroundChromeColor = ListMonthVM.ChromeTransparentBackgroundColor.ToPlatformColor();
            headerTextColor = ListMonthVM.HeaderTextColor.ToPlatformColor();

            txtMonthName = CreateMonthName();
            // The band covers row 2 through row 8 and all ten columns. It is added after the title
            // and before the headers and weeks, so those views are drawn over it.
            View bgChrome = new(Context);
            bgChrome.SetBackgroundColor(backgroundChromeColor);
            AddViewInGrid(bgChrome, 2, 0, 7, 10);

            // chromeTextColor has to be set before the CreateWeekDay calls read it.
            chromeTextColor = ListMonthWeekVM.ChromeTextColor.ToPlatformColor();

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
        }

        private TextView CreateMonthName()
        {
            TextView txtMonthName = new(Context);
            txtMonthName.SetTextAppearanceExt(Context, Android.Resource.Style.TextAppearanceLarge);
            txtMonthName.SetTextColor(headerTextColor);
            txtMonthName.Gravity = GravityFlags.Bottom;
            AddViewInGrid(txtMonthName, 0, 0, 1, 10, margin: TitleMargin);
            return txtMonthName;
        }

        /// <summary>
        /// Weekday i goes in column i + 2, so i = 0 lands in column 2 and i = 6 in column 8.
        /// </summary>
        private TextView CreateWeekDay(int i)
        {
            TextView txtWeekDay = new(Context);
            txtWeekDay.SetTextAppearanceExt(Context, Android.Resource.Style.TextAppearanceSmall);
            txtWeekDay.SetTextColor(chromeTextColor);
            // Set after the text appearance, so this pixel size replaces the appearance's own
            // size.
            txtWeekDay.SetTextSize(Android.Util.ComplexUnitType.Px, LayoutManager.AppointmentTextSize);
            txtWeekDay.Gravity = GravityFlags.CenterHorizontal | GravityFlags.Bottom;
            AddViewInGrid(txtWeekDay, 2, (short)(i + 2), 1, 1);
            return txtWeekDay;
        }

        /// <summary>
        /// Week i goes in row i + 3, so i = 0 is row 3 and i = 5 is row 8. It spans columns 1 to 8
        /// to cover the week-number column as well as the seven day columns.
        /// </summary>
        private ListMonthViewWeek CreateWeek(int i)
        {
            ListMonthViewWeek weekView = new(Context);
            AddViewInGrid(weekView, (short)(i + 3), 1, 1, 8);
            return weekView;
        }

        /// <summary>
        /// Reads Weeks[0] through Weeks[5], so the list needs at least six entries; any entry may
        /// be null.
        /// </summary>
        public void Bind(ListMonthVM monthVM)
        {
            PageVM = monthVM;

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
        /// Only the week views are released; the header texts and PageVM keep their last values
        /// until the next Bind.
        /// </summary>
        public void Unbind()
        {
            week1.Unbind();
            week2.Unbind();
            week3.Unbind();
            week4.Unbind();
            week5.Unbind();
            week6.Unbind();
        }

        /// <summary>
        /// BindWeek is called even when weekVM is null. A null week then sets its row to zero
        /// height; for example, a month that fills five weeks leaves Weeks[5] null, which collapses
        /// row 8.
        /// </summary>
        private void SetWeek(ListMonthViewWeek weekView, ListMonthVM monthVM, int rowIndex)
        {
            ListMonthWeekVM weekVM = monthVM.Weeks[rowIndex];
            weekView.BindWeek(weekVM);

            int rowDef = weekVM != null ? RowDefinition.Star : 0;
            // Comparing first means RequestLayout runs only when a row's height actually changes.
            if (RowDefinitions[rowIndex + 3].Height != rowDef)
            {
                RowDefinitions[rowIndex + 3].Height = rowDef;
                RequestLayout();
            }
        }
    }
}
