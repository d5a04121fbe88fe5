/*
 * Vertical layout that places a small caption above the control put inside it. The caption text
 * comes from a layout attribute, and the caption is added as the first child during construction.
 * Any child added afterwards is remembered as the input control. The controls inside it set this
 * layout's visibility, so the caption hides and shows along with them.
 */
using System;
using Android.Views;
using Android.Widget;
using Android.Content;
using Android.Util;
using XCalendarApp.Native.Droid;
using XCalendarApp.Native.Droid.Util;

namespace Controls
{
    public class GroupLabel : LinearLayout
    {
        #region Variables
        /// <summary>
        /// Caption view, always the first child.
        /// </summary>
        private TextView label;
        /// <summary>
        /// The most recently added child that is not the caption.
        /// </summary>
        private View inputControl;
        #endregion
        #region Properties
        public string LabelName
        {
            get; private set;
        }
        #endregion
        #region Constructor
        public GroupLabel(Context context) : base(context)
        {
            Initialize(null);
        }
        public GroupLabel(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize(null);
        }
        public GroupLabel(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(attrs);
        }
        public GroupLabel(Context context, IAttributeSet attrs, Int32 defStyle) : base(context, attrs, defStyle)
        {
            Initialize(attrs);
        }
        #endregion
        #region Private Methods
        private void Initialize(IAttributeSet attrs)
        {

            Orientation = Orientation.Vertical;
            // Without an attribute set, LabelName stays null and the caption shows no text.
            if (attrs != null)
            {
                Android.Content.Res.TypedArray styledAttributes = Context.ObtainStyledAttributes(attrs, Resource.Styleable.GroupLabel, 0, 0);

                LabelName = styledAttributes.GetString(Resource.Styleable.GroupLabel_id);
            }
            LinearLayout.LayoutParams layoutParams;

            //setup label
            label = new TextView(Context);

            label.Text = LabelName;
            label.SetTextSize(Android.Util.ComplexUnitType.Sp, 12);
            label.SetTextColor(ColorHelper.GetTertiaryTextColor());

            layoutParams = GenerateDefaultLayoutParams() as LinearLayout.LayoutParams;
            layoutParams.Width = LayoutParams.MatchParent;
            layoutParams.Height = LayoutParams.WrapContent;
            // The caption sits 4 dp in from the left and 16 dp below whatever comes before it,
            // with no gap above the control.
            layoutParams.LeftMargin = PixelHelper.DipToPixels(4);
            layoutParams.TopMargin = PixelHelper.DipToPixels(16);
            layoutParams.BottomMargin = PixelHelper.DipToPixels(0);
            AddView(label, layoutParams);
        }

        public override void OnViewAdded(View child)
        {
            // The caption itself passes through here when Initialize adds it, so it is excluded;
            // if there are several other children, the last one added wins.
            if (child != label)
            {
                inputControl = child;
            }
            base.OnViewAdded(child);
        }
        #endregion
    }
}
