/*
 * Builds a small preview of a calendar theme on a fixed 5-row by 2-column grid: a background
 * colour, a cropped thumbnail image over it, three chrome panels and five text labels. Initialize
 * creates and places every child view once. SetTheme later only recolours those same children and
 * swaps the thumbnail, so the children are never rebuilt. The label texts are read from static
 * strings on SelectThemeDialogBase.ThemeVM at construction.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.Drawing;
using BraneLin.Apps.UI.Droid.Util;
using PrideTia.Apps.Native.Droid.Util;
using XCalendarApp.Native.Droid;
using XCalendarApp.ViewModels.Dialogs.Settings;
using XCalendarApp.ViewModels.Themes;

namespace Controls
{
public class ThemeControl : CustomGridLayout
{
    public ThemeControl(Context context) : base(context)
    {
        this.Initialize();
    }

    public ThemeControl(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        this.Initialize();
    }

    public ThemeControl(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
    {
        this.Initialize();
    }

    /// <summary>
    /// Column 0 is a fixed 20 dip strip and column 1 takes the remaining width. The dip value is
    /// converted to pixels once, when the static fields are initialised.
    /// </summary>
    private static readonly ColumnDefinition[] ThemeColumnDefinitions = new ColumnDefinition[]
    {
        new ColumnDefinition{ Width = 20.DipToPixels() },
        new ColumnDefinition{ Width = ColumnDefinition.Star },
    };
    /// <summary>
    /// Rows 0 and 1 are fixed 20 dip bands for the header and the top chrome strip. Rows 2 to 4 are
    /// star-sized and share the remaining height, one band each for chromeText2, chromeText3 and
    /// chromeText4.
    /// </summary>
    private static readonly RowDefinition[] ThemeRowDefintions = new RowDefinition[]
    {
        new RowDefinition{ Height = 20.DipToPixels() },
        new RowDefinition{ Height = 20.DipToPixels() },
        new RowDefinition{ Height = RowDefinition.Star },
        new RowDefinition{ Height = RowDefinition.Star },
        new RowDefinition{ Height = RowDefinition.Star },
    };

    /// <summary>
    /// These children are kept as fields because SetTheme recolours them after Initialize has
    /// placed them. Every constructor runs Initialize, so they are set before any call to SetTheme.
    /// </summary>
    private View background;
    private ImageView backgroundImage;
    private TextView headerText;
    private View chrome1;
    private View chrome2;
    private View chrome3;
    private TextView chromeText1;
    private TextView chromeText2;
    private TextView chromeText3;
    private TextView chromeText4;

    private void Initialize()
    {
        // The definitions are applied before any child is added, because each AddViewInGrid call
        // positions its view by row and column index into this 5 by 2 grid.
        this.SetDefinitions(ThemeRowDefintions, ThemeColumnDefinitions);
        this.background = new View(Context);
        // Arguments are row, column, row span and column span, so the background covers all 5 rows
        // and both columns.
        AddViewInGrid(background, 0, 0, 5, 2);

        // Added after the background, so the thumbnail draws over the colour. CenterCrop fills the
        // whole grid and clips the part of the picture that overflows.
        backgroundImage = new ImageView(Context);
        backgroundImage.SetScaleType(ImageView.ScaleType.CenterCrop);
        AddViewInGrid(backgroundImage, 0, 0, 5, 2);

        this.chrome1 = new View(Context);
        // Top chrome strip in row 1 across both columns; chromeText1 is later laid over its right
        // column.
        AddViewInGrid(chrome1, 1, 0, 1, 2, ViewMargin.BottomMargin);

        this.chrome2 = new View(Context);
        // chrome2 and chrome3 split rows 2 to 4 into a left and a right column. Only chrome2
        // carries RightMargin, which separates the two panels.
        AddViewInGrid(chrome2, 2, 0, 3, 1, ViewMargin.RightMargin);

        this.chrome3 = new View(Context);
        AddViewInGrid(chrome3, 2, 1, 3, 1);

        this.headerText = new TextView(Context);
        // The text is copied from the static view-model string once, here; SetTheme only changes
        // its colour.
        headerText.Text = SelectThemeDialogBase.ThemeVM.HeaderTextString;
        headerText.SetPadding(4.DipToPixels(), 0, 0, 0);
        AddViewInGrid(headerText, 0, 1, 1, 1);

        this.chromeText1 = new TextView(Context);
        chromeText1.Text = SelectThemeDialogBase.ThemeVM.ChromeText1String;
        chromeText1.Gravity = GravityFlags.CenterVertical;
        chromeText1.SetPadding(4.DipToPixels(), 0, 0, 0);
        // The size is passed with ComplexUnitType.Px, so LayoutManager.AppointmentTextSize is used
        // as raw pixels and is not scaled again by the system font setting.
        chromeText1.SetTextSize(ComplexUnitType.Px, LayoutManager.AppointmentTextSize);
        AddViewInGrid(chromeText1, 1, 1, 1, 1);

        this.chromeText2 = new TextView(Context);
        chromeText2.Text = SelectThemeDialogBase.ThemeVM.ChromeText2String;
        chromeText2.Gravity = GravityFlags.Center;
        chromeText2.SetTextSize(ComplexUnitType.Px, LayoutManager.AppointmentTextSize);
        // chromeText2 to chromeText4 stack in rows 2, 3 and 4 of the narrow left column, on top of
        // chrome2.
        AddViewInGrid(chromeText2, 2, 0, 1, 1);

        this.chromeText3 = new TextView(Context);
        chromeText3.Text = SelectThemeDialogBase.ThemeVM.ChromeText3String;
        chromeText3.Gravity = GravityFlags.Center;
        chromeText3.SetTextSize(ComplexUnitType.Px, LayoutManager.AppointmentTextSize);
        AddViewInGrid(chromeText3, 3, 0, 1, 1);

        this.chromeText4 = new TextView(Context);
        chromeText4.Text = SelectThemeDialogBase.ThemeVM.ChromeText4String;
        chromeText4.Gravity = GravityFlags.Center;
        chromeText4.SetTextSize(ComplexUnitType.Px, LayoutManager.AppointmentTextSize);
        AddViewInGrid(chromeText4, 4, 0, 1, 1);
    }

    /// <summary>
    /// Can be called repeatedly; each call overwrites the colours and the image on the existing
    /// children. chromeBackgroundColorTransparant goes with chromeBackgroundColor into
    /// ThemeController.MakeChromeBackgroundTransparent, and the result is converted once and shared
    /// by all three chrome panels.
    /// </summary>
    public void SetTheme(Color backgroundColor, BackgroundPictureType backgroundPictureType, bool chromeBackgroundColorTransparant, Color chromeBackgroundColor, Color headerTextColor, Color chromeTextColor, Color signalColor)
    {
        this.background.SetBackgroundColor(backgroundColor.ToPlatformColor());

        // ThemeConverter maps the picture type to a drawable resource id, which replaces the image
        // set by any earlier call.
        int backgroundRes = ThemeConverter.ConvertBackgroundPictureToThumbResId(backgroundPictureType);
        backgroundImage.SetImageResource(backgroundRes);

        var chromeBackgroundColorNative = ThemeController.MakeChromeBackgroundTransparent(chromeBackgroundColor, chromeBackgroundColorTransparant).ToPlatformColor();
        this.chrome1.SetBackgroundColor(chromeBackgroundColorNative);
        this.chrome2.SetBackgroundColor(chromeBackgroundColorNative);
        this.chrome3.SetBackgroundColor(chromeBackgroundColorNative);

        this.headerText.SetTextColor(headerTextColor.ToPlatformColor());
        var chromeTextColorNative = chromeTextColor.ToPlatformColor();
        this.chromeText1.SetTextColor(chromeTextColorNative);
        this.chromeText2.SetTextColor(chromeTextColorNative);
        // Only chromeText3 takes signalColor instead of chromeTextColor, so the middle label of
        // the left column shows the signal colour.
        this.chromeText3.SetTextColor(signalColor.ToPlatformColor());
        this.chromeText4.SetTextColor(chromeTextColorNative);
    }
}
}
