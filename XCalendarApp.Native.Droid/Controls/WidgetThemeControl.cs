/*
 * Shows a preview of a widget theme on a 5-row by 3-column grid whose outer rows and columns are
 * fixed 20 dip borders. Initialize fills the whole grid with a fixed top-to-bottom gradient, then
 * places a chrome panel and three text lines in the middle column. SetTheme later recolours only
 * the texts and the panel. All three lines show the same static header string from
 * SelectWidgetThemeDialogVM.WidgetThemeVM.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.Drawing;
using BraneLin.Apps.UI.Droid.Util;
using PrideTia.Apps.Native.Droid.Util;
using Color = Android.Graphics.Color;

namespace Controls
{
public class WidgetThemeControl : CustomGridLayout
{
    public WidgetThemeControl(Context context) : base(context)
    {
        this.Initialize();
    }

    public WidgetThemeControl(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        this.Initialize();
    }

    public WidgetThemeControl(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
    {
        this.Initialize();
    }

    /// <summary>
    /// The 20 dip columns on each side frame the middle star column, which holds the panel and the
    /// texts.
    /// </summary>
    private static readonly ColumnDefinition[] ThemeColumnDefinitions = new ColumnDefinition[]
    {
        new ColumnDefinition{ Width = 20.DipToPixels() },
        new ColumnDefinition{ Width = ColumnDefinition.Star },
        new ColumnDefinition{ Width = 20.DipToPixels() },
    };
    /// <summary>
    /// Rows 0 and 4 are the 20 dip top and bottom borders; rows 1 to 3 share the rest, one row per
    /// text line.
    /// </summary>
    private static readonly RowDefinition[] ThemeRowDefintions = new RowDefinition[]
    {
        new RowDefinition{ Height = 20.DipToPixels() },
        new RowDefinition{ Height = RowDefinition.Star },
        new RowDefinition{ Height = RowDefinition.Star },
        new RowDefinition{ Height = RowDefinition.Star },
        new RowDefinition{ Height = 20.DipToPixels() },
    };

    /// <summary>
    /// The gradient end colours are parsed once, when the class is initialised, and SetTheme never
    /// changes them.
    /// </summary>
    static Color BackgroundStartColor = Color.ParseColor("#F0A9CB");
    static Color BackgroundEndColor = Color.ParseColor("#64276D");

    private TextView text1;
    private TextView text2;
    private TextView text3;
    private View chrome;

    private void Initialize()
    {
        this.SetDefinitions(ThemeRowDefintions, ThemeColumnDefinitions);

        var back = new View(Context);
        AddViewInGrid(back, 0, 0, 5, 3);
        
        // GradientDrawable takes colours as ARGB ints, so each Color is cast to its packed int
        // value.
        int[] colors = new int[] { (int)BackgroundStartColor, (int)BackgroundEndColor };
        GradientDrawable gd = new GradientDrawable(GradientDrawable.Orientation.TopBottom, colors);
        back.Background = gd;

        this.chrome = new View(Context);
        // The panel spans rows 1 to 3 of the middle column, behind the three text lines that are
        // added after it.
        AddViewInGrid(chrome, 1, 1, 3, 1);

        this.text1 = new TextView(Context);
        text1.Text = XCalendarApp.ViewModels.Dialogs.Settings.SelectWidgetThemeDialogVM.WidgetThemeVM.HeaderTextString;
        text1.SetPadding(8.DipToPixels(), 0, 0, 0);
        AddViewInGrid(text1, 1, 1, 1, 1);

        this.text2 = new TextView(Context);
        text2.Text = XCalendarApp.ViewModels.Dialogs.Settings.SelectWidgetThemeDialogVM.WidgetThemeVM.HeaderTextString;
        text2.SetPadding(8.DipToPixels(), 0, 0, 0);
        AddViewInGrid(text2, 2, 1, 1, 1);

        this.text3 = new TextView(Context);
        text3.Text = XCalendarApp.ViewModels.Dialogs.Settings.SelectWidgetThemeDialogVM.WidgetThemeVM.HeaderTextString;
        text3.SetPadding(8.DipToPixels(), 0, 0, 0);
        AddViewInGrid(text3, 3, 1, 1, 1);
    }

    /// <summary>
    /// Each call builds a new solid GradientDrawable, so the panel gets the background colour with
    /// 2 dip rounded corners. The outer gradient set in Initialize stays unchanged.
    /// </summary>
    internal void SetTheme(BraneLin.Apps.Common.Drawing.Color textColor, BraneLin.Apps.Common.Drawing.Color backgroundColor)
    {
        var textColorNative = textColor.ToPlatformColor();

        this.text1.SetTextColor(textColorNative);
        this.text2.SetTextColor(textColorNative);
        this.text3.SetTextColor(textColorNative);

        GradientDrawable gradient = new GradientDrawable();
        gradient.SetColor(backgroundColor.ToPlatformColor());
        gradient.SetCornerRadius(2.DipToPixels());
        chrome.SetBackgroundDrawableExt(gradient);
    }
}
}
