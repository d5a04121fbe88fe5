/*
 * Draws a preview of how the week view arranges its eight day cells, on a 4-row by 8-column grid
 * of equal star cells. The constructors only install the grid definitions. Each call to
 * SetWeekViewType clears all children and rebuilds the background, the cropped background image
 * and the eight cells, taking colours and the image from the static
 * SelectWeekViewTypeDialogVM.WeekViewTypeVM. For the two split layouts, WeeksVM.CalculatePosition
 * supplies each cell's (row, half) slot, and CalculateMargin picks the cell's margin from that
 * slot.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.UI.Droid.Util;
using PrideTia.Apps.Native.Droid.Util;
using XCalendarApp.Native.Droid;
using XCalendarApp.ViewModels.Dialogs.Settings;
using XCalendarApp.ViewModels.Themes;
using XCalendarApp.ViewModels.Views.WeekView.Settings;
using XCalendarApp.ViewModels.Views.WeekView2;

namespace Controls
{
public class WeekViewTypeControl : CustomGridLayout
{
    public WeekViewTypeControl(Context context) : base(context)
    {
        this.Initialize();
    }

    public WeekViewTypeControl(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        this.Initialize();
    }

    public WeekViewTypeControl(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
    {
        this.Initialize();
    }

    private void Initialize()
    {
        // Only the grid is set up here; the control stays empty until SetWeekViewType is called.
        this.SetDefinitions(WeekViewTypeRowDefinitions, WeekViewTypeColumnDefinitions);
    }

    /// <summary>
    /// Eight equal columns let Columns8 give one column to each cell, while the split layouts use
    /// two spans of four columns each.
    /// </summary>
    private static readonly ColumnDefinition[] WeekViewTypeColumnDefinitions = new ColumnDefinition[]
    {
        new ColumnDefinition{ Width = ColumnDefinition.Star },
        new ColumnDefinition{ Width = ColumnDefinition.Star },
        new ColumnDefinition{ Width = ColumnDefinition.Star },
        new ColumnDefinition{ Width = ColumnDefinition.Star },
        new ColumnDefinition{ Width = ColumnDefinition.Star },
        new ColumnDefinition{ Width = ColumnDefinition.Star },
        new ColumnDefinition{ Width = ColumnDefinition.Star },
        new ColumnDefinition{ Width = ColumnDefinition.Star },
    };

    /// <summary>
    /// Four equal rows: Columns8 cells span all of them, while the split layouts put one cell per
    /// row in each half.
    /// </summary>
    private static readonly RowDefinition[] WeekViewTypeRowDefinitions = new RowDefinition[]
    {
        new RowDefinition{ Height = RowDefinition.Star },
        new RowDefinition{ Height = RowDefinition.Star },
        new RowDefinition{ Height = RowDefinition.Star },
        new RowDefinition{ Height = RowDefinition.Star },
    };

    public void SetWeekViewType(WeekViewType weekViewType)
    {
        // Local helper that builds one cell with the chrome background and text colours shared by
        // every cell of the current call.
        TextView createWeekDay(string txt, Android.Graphics.Color chromeColorNative, Android.Graphics.Color chromeTextColorNative)
        {
            var day = new TextView(Context) { Text = txt };
            day.SetBackgroundColor(chromeColorNative);
            day.SetTextColor(chromeTextColorNative);
            day.Gravity = GravityFlags.Center;
            day.SetTextSize(ComplexUnitType.Px, LayoutManager.AppointmentTextSize);
            return day;
        }

        // Clearing first makes repeated calls replace the preview instead of stacking new children
        // over the old ones.
        this.RemoveAllViews();
        
        var backGround = new View(Context);
        backGround.SetBackgroundColor(SelectWeekViewTypeDialogVM.WeekViewTypeVM.BackgroundColor.ToPlatformColor());
        // The spans come from the definition arrays, so the background always covers the whole
        // grid of 4 rows by 8 columns.
        AddViewInGrid(backGround, 0, 0, (short)WeekViewTypeRowDefinitions.Length, (short)WeekViewTypeColumnDefinitions.Length);

        var backImage = new ImageView(Context);
        int backgroundRes = ThemeConverter.ConvertBackgroundPictureToThumbResId(SelectWeekViewTypeDialogVM.WeekViewTypeVM.BackgroundImage);
        backImage.SetImageResource(backgroundRes);
        backImage.SetScaleType(ImageView.ScaleType.CenterCrop);
        AddViewInGrid(backImage, 0, 0, (short)WeekViewTypeRowDefinitions.Length, (short)WeekViewTypeColumnDefinitions.Length);

        // The colours are converted once per call and passed to every cell.
        var chromeColorNative = ThemeController.MakeChromeBackgroundTransparent(SelectWeekViewTypeDialogVM.WeekViewTypeVM.ChromeBackgroundColor, SelectWeekViewTypeDialogVM.WeekViewTypeVM.ChromeBackgroundColorTransparant).ToPlatformColor();
        var chromeTextColorNative = SelectWeekViewTypeDialogVM.WeekViewTypeVM.ChromeTextColor.ToPlatformColor();
        // A value that matches none of the cases leaves only the background and the image.
        switch (weekViewType)
        {
            case WeekViewType.Columns8:
                for (short i = 0; i < 8; i++)
                {
                    // Cell 0 is blank and cells 1 to 7 are labelled 1 to 7. Each cell spans all 4
                    // rows of column i.
                    var day = createWeekDay(i == 0 ? "" : $"{i}", chromeColorNative, chromeTextColorNative);
                    var margin = i == 0 ? ViewMargin.AllMargin : ViewMargin.TopRightBottomMargin;
                    AddViewInGrid(day, 0, (short)i, 4, 1, margin);
                }
                break;
            case WeekViewType.ColumnsWithSubRows:
                for (var i = 0; i < 8; i++)
                {
                    var day = createWeekDay(i == 7 ? "" : $"{i + 1}", chromeColorNative, chromeTextColorNative);
                    // For i = 0 to 6 the labels run 1 to 7, and cell 7 is blank. The tuple is used
                    // as (row, half): Item1 picks the row and Item2 times 4 picks the first
                    // column. For example, (2, 1) places the cell in row 2, columns 4 to 7.
                    var position = WeeksVM.CalculatePosition(i, true, 4, 2);
                    var margin = CalculateMargin(position);
                    AddViewInGrid(day, position.Item1, (short)(position.Item2 * 4), 1, 4, margin);
                }
                break;
            case WeekViewType.RowsWithSubColumns:
                for (var i = 0; i < 8; i++)
                {
                    var day = createWeekDay(i == 7 ? "" : $"{i + 1}", chromeColorNative, chromeTextColorNative);
                    // Placement is the same as in ColumnsWithSubRows; only the false flag passed
                    // to WeeksVM.CalculatePosition differs.
                    var position = WeeksVM.CalculatePosition(i, false, 4, 2);
                    var margin = CalculateMargin(position);
                    AddViewInGrid(day, position.Item1, (short)(position.Item2 * 4), 1, 4, margin);
                }
                break;
        }
    }

    /// <summary>
    /// Maps a (row, half) slot to a margin. (0,0) gets AllMargin, (r,0) with r &gt; 0 gets
    /// LeftBottomRightMargin, (0,1) gets TopRightBottomMargin, and every other slot, such as (2,1),
    /// gets BottomRightMargin. So only first-row cells keep a top margin, and only left-half cells
    /// keep a left margin.
    /// </summary>
    internal static ViewMargin CalculateMargin((short,short) position)
    {
        return position.Item2 == 0 ? (position.Item1 == 0 ? ViewMargin.AllMargin : ViewMargin.LeftBottomRightMargin) : position.Item2 == 1 && position.Item1 == 0 ? ViewMargin.TopRightBottomMargin : ViewMargin.BottomRightMargin;
    }
}
}
