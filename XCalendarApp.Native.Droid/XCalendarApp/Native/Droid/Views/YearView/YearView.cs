/*
 * Shows one year as a title above twelve month views. They sit in a grid of 3 columns by 4 rows in
 * portrait and 4 by 3 in landscape. Every constructor calls Initialize, which inflates the layout
 * and builds the grid under a DebugTimer. Bind stores the YearVM, sets the title and binds each
 * month view to the month view model at the same index. Unbind walks PageVM's months, so it needs
 * a prior Bind.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.Diagnostics;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.UI.Droid.Util;
using PrideTia.Apps.Native.Droid;
using Controls;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.ContentView;
using XCalendarApp.ViewModels.Views.YearView;

namespace XCalendarApp.Native.Droid.Views.YearView
{
    public class YearView : LinearLayout, IContentPageView<YearVM>
    {
        public YearVM PageVM { get; private set; }

        TextView txtTitle;
        CustomAdaptiveGridLayout monthsGrid;

        /// <summary>
        /// Indexed by month 0 through 11 and filled once in CreateView.
        /// </summary>
        YearViewMonth[] months;

        public YearView(Context context) : base(context)
        {
            Initialize();
        }

        public YearView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public YearView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            using (new DebugTimer("YearView.CreateView()"))
            {
                CreateView();
            }
        }

        /// <summary>
        /// Three star-sized columns split the portrait width equally.
        /// </summary>
        static ColumnDefinition[] YearViewPortraitColumnDefintions = new ColumnDefinition[]
        {
            new ColumnDefinition{Width = ColumnDefinition.Star},
            new ColumnDefinition{Width = ColumnDefinition.Star},
            new ColumnDefinition{Width = ColumnDefinition.Star},
        };

        /// <summary>
        /// Four star-sized rows split the portrait height equally, giving 12 cells.
        /// </summary>
        static RowDefinition[] YearViewPortraitRowDefintions = new RowDefinition[]
        {
            new RowDefinition{Height = RowDefinition.Star},
            new RowDefinition{Height = RowDefinition.Star},
            new RowDefinition{Height = RowDefinition.Star},
            new RowDefinition{Height = RowDefinition.Star},
        };


        /// <summary>
        /// In landscape the shape flips to four equal columns by three rows, still 12 cells.
        /// </summary>
        static ColumnDefinition[] YearViewLandscapeColumnDefintions = new ColumnDefinition[]
        {
            new ColumnDefinition{Width = ColumnDefinition.Star},
            new ColumnDefinition{Width = ColumnDefinition.Star},
            new ColumnDefinition{Width = ColumnDefinition.Star},
            new ColumnDefinition{Width = ColumnDefinition.Star},
        };

        static RowDefinition[] YearViewLandscapeRowDefintions = new RowDefinition[]
        {
            new RowDefinition{Height = RowDefinition.Star},
            new RowDefinition{Height = RowDefinition.Star},
            new RowDefinition{Height = RowDefinition.Star},
        };

        /// <summary>
        /// A 1dp top and right margin leaves thin gaps between adjacent month cells.
        /// </summary>
        static ViewMargin YearViewMonthMargin = new ViewMargin() { Top = LayoutManager.Size1dp, Right = LayoutManager.Size1dp };

        private void CreateView()
        {
            // The layout must be inflated into this view before FindViewById can locate txtTitle.
            Inflate(Context, Resource.Layout.screen_year_view, this);
            this.Orientation = Orientation.Vertical;

            txtTitle = this.FindViewById<TextView>(Resource.Id.txtTitle);
            var headerColorAndroid = YearVM.HeaderTextColor.ToPlatformColor();
            txtTitle.SetTextColor(headerColorAndroid);

            this.monthsGrid = new CustomAdaptiveGridLayout(this.Context
                , new CustomAdaptiveGridLayout.Definition
                {
                    ColumnDefinitions = YearViewPortraitColumnDefintions,
                    RowDefinitions = YearViewPortraitRowDefintions,
                }
                , new CustomAdaptiveGridLayout.Definition
                {
                    ColumnDefinitions = YearViewLandscapeColumnDefintions,
                    RowDefinitions = YearViewLandscapeRowDefintions,
                });



            // -1 is MatchParent, so the grid fills the remaining width and height. The top margin
            // is half the subtitle height.
            this.AddView(monthsGrid, new LinearLayout.LayoutParams(-1,-1) { TopMargin = LayoutManager.SubtitleHeight / 2 }); //YearView is full screen...So, give just a little extra room at the top

            // Months are placed row by row in both grids: portrait column is index mod 3 and row
            // is index div 3, while landscape uses mod 4 and div 4. For example, month 9 goes to
            // portrait (0,3) and landscape (1,2).
            months = new YearViewMonth[12];

            AddMonth(0, 0, 0, 0, 0);
            AddMonth(1, 1, 0, 1, 0);
            AddMonth(2, 2, 0, 2, 0);
            AddMonth(3, 0, 1, 3, 0);

            AddMonth(4, 1, 1, 0, 1);
            AddMonth(5, 2, 1, 1, 1);
            AddMonth(6, 0, 2, 2, 1);
            AddMonth(7, 1, 2, 3, 1);

            AddMonth(8, 2, 2, 0, 2);
            AddMonth(9, 0, 3, 1, 2);
            AddMonth(10, 1, 3, 2, 2);
            AddMonth(11, 2, 3, 3, 2);
        }

        /// <summary>
        /// Creates the month view, stores it at its index and adds it with a 1x1 span in both
        /// orientations. AdaptivePosition takes the row before the column, the reverse of this
        /// method's parameters.
        /// </summary>
        private void AddMonth(int monthIndex, short portraitColumn, short portraitRow, short landscapeColumn, short landscapeRow)
        {
            months[monthIndex] = new YearViewMonth(this.Context);
            this.monthsGrid.AddViewInGrid(
                months[monthIndex],
                new CustomAdaptiveGridLayout.AdaptivePositions
                {
                    Portrait = new CustomAdaptiveGridLayout.AdaptivePosition(
                        portraitRow,
                        portraitColumn,
                        1,
                        1,
                        YearViewMonthMargin),
                    Landscape = new CustomAdaptiveGridLayout.AdaptivePosition(
                        landscapeRow,
                        landscapeColumn,
                        1,
                        1,
                        YearViewMonthMargin),
                }
                );
        }

        public void Bind(YearVM yearVM)
        {
            using (new DebugTimer("YearView.Bind()"))
            {
                this.PageVM = yearVM;

                this.txtTitle.Text = yearVM.Title;

                // The loop runs to yearVM.Months.Length. More than 12 months would index past the
                // array and throw.
                for (int i = 0; i < yearVM.Months.Length; i++)
                {
                    if (months[i] != null)
                    {
                        months[i].Bind(yearVM.Months[i]);
                    }
                }
            }
        }

        public void Unbind()
        {
            // PageVM is only set by Bind, so calling Unbind first throws on null.
            for (int i = 0; i < this.PageVM.Months.Length; i++)
            {
                if (months[i] != null)
                {
                    months[i].Unbind();
                }
            }
        }
    }
}
