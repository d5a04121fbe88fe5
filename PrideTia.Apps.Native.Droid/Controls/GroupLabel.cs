/*
 * A vertical layout that places a small caption above the input control added after it. The
 * caption text comes from the labelName attribute when the view is inflated from XML. Input
 * controls in this namespace push their Visibility onto a GroupLabel parent, so the caption
 * follows the field. OnViewAdded records the most recently added child other than the caption.
 */
using Android.Widget;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Runtime;
using PrideTia.Apps.Native.Droid.Util;
using BraneLin.Apps.Common.DependencyServices;
using PrideTia.Apps.Native.Droid;

namespace Controls
{
    public class GroupLabel : LinearLayout
    {
        //=======================================================================
        #region Private Fields

        private TextView label;
        /// <summary>
        /// Last child added other than the caption; each later addition replaces it.
        /// </summary>
        private View inputControl;

        #endregion
        //=======================================================================
        #region Public Properties

        public string LabelName { get; private set; }

        #endregion
        //======================================================================
        #region Constructors

        public GroupLabel(Context context) : base(context)
        {
            Initialize(null);
        }

        public GroupLabel(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize(null);
        }

        public GroupLabel(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(attrs);
        }

        public GroupLabel(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize(attrs);
        }

        #endregion
        //======================================================================
        #region Private Helper Methods

        private void Initialize(IAttributeSet attrs)
        {
            Orientation = Orientation.Vertical;

            // Code-created instances have no attributes, so LabelName stays null and the caption
            // starts empty.
            if (attrs is not null)
            {
                var styledAttrs = Context.ObtainStyledAttributes(attrs, Resource.Styleable.GroupLabel, 0, 0);
                LabelName = styledAttrs.GetString(Resource.Styleable.GroupLabel_labelName);
            }

            label = new TextView(Context);

            // The caption is added here in the constructor, before any XML or code children, so it
            // sits above children added later.
            label.Text = LabelName;

            label.SetTextSize(ComplexUnitType.Sp, 12);

            // Set fonts and colors
            label.SetTextColor(ColorHelper.GetTertiaryTextColor());

            // Inside a LinearLayout subclass, LayoutParams means LinearLayout.LayoutParams, which
            // carries the margins set below: 4 dp left, 16 dp top, none below.
            LayoutParams layoutParams = GenerateDefaultLayoutParams() as LayoutParams;
            layoutParams.Width = LayoutParams.MatchParent;
            layoutParams.Height = LayoutParams.WrapContent;
            layoutParams.LeftMargin = PixelHelper.DipToPixels(4);
            layoutParams.TopMargin = PixelHelper.DipToPixels(16);
            layoutParams.BottomMargin = PixelHelper.DipToPixels(0);

            AddView(label, layoutParams);
        }

        #endregion
        //======================================================================
        #region Override Methods

        public override void OnViewAdded(View child)
        {
            // Adding the caption in Initialize also passes through here; this check keeps it from
            // being recorded as the input control.
            if (child != label)
            {
                inputControl = child;
            }

            base.OnViewAdded(child);
        }
        #endregion
        //======================================================================
    }
}
