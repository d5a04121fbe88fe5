/*
 * Vertical layout that shows a title above a smaller subtitle, built from the platform's two-line
 * list item layout. The initial texts come from layout attributes. After that, the Title and
 * SubTitle properties read and write the two text views directly.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using XCalendarApp.Native.Droid;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.Main;

namespace Controls
{
    public class TitleBlock : LinearLayout
    {
        #region Variables
        private TextView txtTitle;
        private TextView txtSubTitle;
        #endregion
        #region Constructor
        public TitleBlock(Context context) : base(context)
        {
            Initialize(null);
        }
        public TitleBlock(IntPtr javaReference, JniHandleOwnership transfer) : base
            (javaReference, transfer)
        {
            Initialize(null);
        }
        public TitleBlock(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(attrs);
        }
        public TitleBlock(Context context, IAttributeSet attrs, Int32 defStyle) : base(context, attrs, defStyle)
        {
            Initialize(attrs);
        }
        #endregion
        #region Públic Properties
        public string Title
        {
            get
            {
                return txtTitle.Text;
            }

            set
            {
                txtTitle.Text = value;
            }
        }

        public string SubTitle
        {
            get
            {
                return txtSubTitle.Text;
            }

            set
            {
                txtSubTitle.Text = value;
            }
        }
        #endregion
        #region Private Methods
        private void Initialize(IAttributeSet attrs)
        {
            Orientation = Orientation.Vertical;

            // Defaults used when the view is created without an attribute set.
            string title = "";
            string subTitle = "";
            if (attrs != null)
            {
                var styledAttributes = Context.ObtainStyledAttributes(attrs, Resource.Styleable.TitleBlock, 0, 0);

                title = styledAttributes.GetString(Resource.Styleable.TitleBlock_title);
                subTitle = styledAttributes.GetString(Resource.Styleable.TitleBlock_subtitle);
            }

            // attachToRoot is true, so the layout's views are added to this block and the returned
            // view is the block itself.
            View v = MainActivity.Instance.LayoutInflater.Inflate(Android.Resource.Layout.TwoLineListItem, this, true);

            txtTitle = v.FindViewById<TextView>(Android.Resource.Id.Text1);
            txtTitle.SetTextSize(Android.Util.ComplexUnitType.Sp, 16);
            txtSubTitle = v.FindViewById<TextView>(Android.Resource.Id.Text2);
            // Applies the theme's secondary list-item text appearance; the color set on the next
            // line must come after it, or the appearance's color would replace it.
            txtSubTitle.SetTextAppearanceExt(MainActivity.Instance, Android.Resource.Attribute.TextAppearanceListItemSecondary);
            txtSubTitle.SetTextColor(ColorHelper.GetSecondaryTextColor());

            // Assigning through the properties puts the attribute texts into the views just found.
            Title = title;
            SubTitle = subTitle;
        }

        #endregion
    }
}
