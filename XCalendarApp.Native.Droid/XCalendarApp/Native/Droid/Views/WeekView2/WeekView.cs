/*
 * Shows a week as eight equal tiles, seven days plus a month tile, in a grid of two columns by
 * four rows in portrait and four by two in landscape. CreateView builds the title row and all
 * tiles once. Bind hands each WeekVM day and the month to its tile's own Bind, and Unbind calls
 * Unbind on the day tiles.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Controls;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.UI.Droid.Util;
using XCalendarApp.Native.Droid.Controls;
using XCalendarApp.Native.Droid.Views.ContentView;
using XCalendarApp.Native.Droid.Views.DayView;
using XCalendarApp.ViewModels.Views.DayView;
using XCalendarApp.ViewModels.Views.WeekView2;
using Orientation = Android.Widget.Orientation;
using Exception = System.Exception;
using EventArgs = System.EventArgs;
using Color = Android.Graphics.Color;

namespace XCalendarApp.Native.Droid.Views.WeekView2 {
    public class WeekView : LinearLayout, IContentPageView<WeekVM> {
        private TextView txtWeekname;
        private TextView txtWeekNumber;
        private CustomAdaptiveGridLayout daysGrid;
        private WeekViewDay[] days;
        private WeekViewMonth weekViewMonth;

        public WeekVM PageVM { get; private set; }

        /// <summary>
        /// Portrait layout: 2 equal columns by 4 equal rows, eight cells for seven days plus the
        /// month.
        /// </summary>
        private static ColumnDefinition[] WeekViewPortraitColumnDefintions = new[] {
            new ColumnDefinition{ Width = ColumnDefinition.Star},
            new ColumnDefinition{ Width = ColumnDefinition.Star}
        };
        private static RowDefinition[] WeekViewPortraitRowDefintions = new[] {
            new RowDefinition{ Height = RowDefinition.Star},
            new RowDefinition{ Height = RowDefinition.Star},
            new RowDefinition{ Height = RowDefinition.Star},
            new RowDefinition{ Height = RowDefinition.Star}
        };

        /// <summary>
        /// Landscape layout: the same eight cells as 4 columns by 2 rows.
        /// </summary>
        private static ColumnDefinition[] WeekViewLandscapeColumnDefintions = new[] {
            new ColumnDefinition{ Width = ColumnDefinition.Star},
            new ColumnDefinition{ Width = ColumnDefinition.Star},
            new ColumnDefinition{ Width = ColumnDefinition.Star},
            new ColumnDefinition{ Width = ColumnDefinition.Star}
        };
        private static RowDefinition[] WeekViewLandscapeRowDefintions = new[] {
            new RowDefinition{ Height = RowDefinition.Star},
            new RowDefinition{ Height = RowDefinition.Star}
        };

        /// <summary>
        /// Used for the day tiles as well as the month tile, leaving a one dp gap above and to the
        /// right of each.
        /// </summary>
        private static readonly ViewMargin WeekViewMonthMargin = new ViewMargin {
            Top = LayoutManager.Size1dp,
            Right = LayoutManager.Size1dp
        };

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
            CreateView();
        }

        private void CreateView() {
            // Reuses the same title layout as the other week view; the tile grid is added below
            // it.
            Inflate(Context, Resource.Layout.view_week_week, this);

            Orientation = Orientation.Vertical;

            txtWeekname = FindViewById<TextView>(Resource.Id.txt_weekname);
            txtWeekNumber = FindViewById<TextView>(Resource.Id.txt_weeknumber);

            //day headers
            Color headerTextColor = WeekVM.HeaderTextColor.ToPlatformColor();

            txtWeekname.SetTextColor(headerTextColor);
            txtWeekname.Click += (o, a) => {
                try {
                    OnTitleClicked();
                }
                catch (Exception e) {
                    GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
                }
            };

            txtWeekNumber.SetTextColor(headerTextColor);

            // Receives both layouts, portrait first and landscape second, and each child is later
            // added with one position per layout.
            daysGrid = new CustomAdaptiveGridLayout(
                Context, 
                new CustomAdaptiveGridLayout.Definition {
                    ColumnDefinitions = WeekViewPortraitColumnDefintions,
                    RowDefinitions = WeekViewPortraitRowDefintions
                },
                new CustomAdaptiveGridLayout.Definition {
                    ColumnDefinitions = WeekViewLandscapeColumnDefintions,
                    RowDefinitions = WeekViewLandscapeRowDefintions
                }
            ) {
            };
            AddView(daysGrid, new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.MatchParent));

            days = new WeekViewDay[7];
            // CalculatePosition is given each layout's row and column counts (4 by 2, then 2 by 4)
            // and returns row then column.
            for(int i =0; i < 7; ++i) {
                (short portraitRow, short portraitColumn) = WeeksVM.CalculatePosition(i, 4, 2);
                (short landscapeRow, short landscapeColumn) = WeeksVM.CalculatePosition(i, 2, 4);
                AddDay(i, portraitColumn, portraitRow, landscapeColumn, landscapeRow);
            }

            // The month takes the eighth cell: column 1, row 3 in portrait and column 3, row 1 in
            // landscape, the last cell of each grid.
            AddMonth(1, 3, 3, 1);
        }

        /// <summary>
        /// Takes column before row, but AdaptivePosition takes row before column, so each position
        /// swaps them back.
        /// </summary>
        private void AddDay(int dayIndex, short portraitColumn, short portraitRow, short landscapeColumn, short landscapeRow) {
            days[dayIndex] = new WeekViewDay(Context);
            daysGrid.AddViewInGrid(
                days[dayIndex],
                new CustomAdaptiveGridLayout.AdaptivePositions {
                    Portrait = new CustomAdaptiveGridLayout.AdaptivePosition(
                        portraitRow,
                        portraitColumn,
                        1,
                        1,
                        WeekViewMonthMargin
                    ),
                    Landscape = new CustomAdaptiveGridLayout.AdaptivePosition(
                        landscapeRow,
                        landscapeColumn,
                        1,
                        1,
                        WeekViewMonthMargin
                    ),
                }
            );
        }

        private void AddMonth(short portraitColumn, short portraitRow, short landscapeColumn, short landscapeRow) {
            weekViewMonth = new WeekViewMonth(Context);
            daysGrid.AddViewInGrid(
                weekViewMonth,
                new CustomAdaptiveGridLayout.AdaptivePositions {
                    Portrait = new CustomAdaptiveGridLayout.AdaptivePosition(
                        portraitRow,
                        portraitColumn,
                        1,
                        1,
                        WeekViewMonthMargin
                    ),
                    Landscape = new CustomAdaptiveGridLayout.AdaptivePosition(
                        landscapeRow,
                        landscapeColumn,
                        1,
                        1,
                        WeekViewMonthMargin
                    ),
                }
            );
        }

        private void OnTitleClicked() {
            PageVM.OnTitleClickCommand();
        }

        /// <summary>
        /// Attaches no PropertyChanged handlers itself; all per-day work goes through
        /// WeekViewDay.Bind.
        /// </summary>
        public void Bind(WeekVM weekVM) {
            PageVM = weekVM;
            txtWeekname.Text = weekVM.WeekName;
            txtWeekNumber.Text = weekVM.WeekNumber;

            // days holds seven tiles, so Days is expected to have at most seven entries.
            for (int i = 0; i < weekVM.Days.Length; i++) {
                if (days[i] != null) {
                    days[i].Bind(weekVM.Days[i]);
                }
            }

            // The month tile is bound separately since it is not one of the days.
            weekViewMonth.Bind(weekVM.Month);
        }

        /// <summary>
        /// Reads PageVM, so it needs a prior Bind; only the day tiles are unbound here.
        /// </summary>
        public void Unbind() {
            for (int i = 0; i < PageVM.Days.Length; i++) {
                if (days[i] != null) {
                    days[i].Unbind();
                }
            }
        }
    }
}
