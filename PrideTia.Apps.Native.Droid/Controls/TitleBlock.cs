/*
 * Builds a vertical LinearLayout that inflates the platform two-line list item layout into itself
 * and exposes its two text views as Title and SubTitle. Every constructor calls Initialize, and
 * only the ones given an attribute set read title and subtitle from XML; the others start with
 * empty text. Inflation uses the main activity's LayoutInflater from the dependency service, so
 * that service must be registered before the control is built.
 */
using System;

using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

using PrideTia.Apps.Native.Droid;
using PrideTia.Apps.Native.Droid.Util;

using BraneLin.Apps.Common.DependencyServices;
using Orientation = Android.Widget.Orientation;
using View = Android.Views.View;

namespace Controls;

/// <summary>
/// Title block control that is just a simple control to display a Title and a Subtitle and nothing else, really
/// </summary>
public class TitleBlock : LinearLayout
{
    /// <summary>
    /// Set only in Initialize; the Title and SubTitle properties read and write these views
    /// directly.
    /// </summary>
    TextView txtTitle;
    TextView txtSubTitle;

    public TitleBlock(Context context) : base(context)
    {
        Initialize(null);
    }

    /// <summary>
    /// Runtime handle constructor: it has no attribute set, so both texts start empty.
    /// </summary>
    public TitleBlock(nint javaReference, JniHandleOwnership transfer ) : base(javaReference, transfer)
    {
        Initialize( null );
    }

    public TitleBlock(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        Initialize(attrs);
    }

    public TitleBlock(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
    {
        Initialize(attrs);
    }

    public string Title
    {
        get => txtTitle.Text;
        set => txtTitle.Text = value;
    }

    public string SubTitle
    {
        get => txtSubTitle.Text;
        set => txtSubTitle.Text = value;
    }

    void Initialize(IAttributeSet attrs)
    {
        Orientation = Orientation.Vertical;

        var title = "";
        var subtitle = "";

        if (attrs != null)
        {
            var attributes = Context.ObtainStyledAttributes(attrs, Resource.Styleable.TitleBlock, 0, 0);
            title = attributes.GetString(Resource.Styleable.TitleBlock_title);
            subtitle = attributes.GetString(Resource.Styleable.TitleBlock_subtitle);
        }

        var mainActivityBase = XDependencyService.Get<IMainActivityAccessor>().MainActivity;
        // Because attachToRoot is true, the layout's children are added under this control and the
        // returned view is searched for Text1 and Text2.
        View mainView = ((Android.App.Activity) mainActivityBase).LayoutInflater.Inflate(Android.Resource.Layout.SimpleListItem2, this, true);

        txtTitle = mainView.FindViewById<TextView>(Android.Resource.Id.Text1);
        txtTitle.SetTextSize(ComplexUnitType.Sp, 16f);

        txtSubTitle = mainView.FindViewById<TextView>(Android.Resource.Id.Text2);
        txtSubTitle.SetTextAppearanceExt(mainActivityBase, 16843826);
        txtSubTitle.SetTextColor( ColorHelper.GetSecondaryTextColor() );

        // Going through the properties pushes the XML values, or the empty defaults, into the
        // views after styling.
        Title = title;
        SubTitle = subtitle;
    }

}
