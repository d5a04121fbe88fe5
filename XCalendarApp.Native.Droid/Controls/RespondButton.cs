/*
 * One segment of a three-part response selector. Each button knows whether it sits left, middle or
 * right, and it rebuilds a rounded outline background whenever its colors or selection change. A
 * selected button is filled with the selected color and draws its text in the background color. An
 * unselected button is transparent, with its text in the selected color.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Widget;
using PrideTia.Apps.Native.Droid.Util;
using XCalendarApp.Native.Droid;
using Orientation = Android.Widget.Orientation;

namespace Controls
{
    public enum RespondButtonPosition
    {
        Left,
        Middle,
        Right
    }

    public class RespondButton : Button
    {
        public RespondButtonPosition RespondButtonPosition { get; }
        private Color respondBackgroundColor;
        private Color respondSelectedColor;
        private bool isSelected;

        /// <summary>
        /// Sets only the text and padding style. No background is drawn until a color or selection
        /// property is assigned, since only those setters call Redraw.
        /// </summary>
        public RespondButton(Context context, RespondButtonPosition respondButtonPosition) : base(context)
        {
            RespondButtonPosition = respondButtonPosition;

            SetMinHeight(0);
            SetMinWidth(0);
            this.SetPadding(4.DipToPixels(), 0, 4.DipToPixels(), 0);
            SetSingleLine(true);
            Ellipsize = TextUtils.TruncateAt.End;
            SetAllCaps(true);
        }

        public Color RespondBackgroundColor
        {
            get { return respondBackgroundColor; }
            set
            {
                respondBackgroundColor = value;
                Redraw();
            }
        }

        public Color RespondSelectedColor
        {
            get { return respondSelectedColor; }
            set
            {
                respondSelectedColor = value; 
                Redraw();
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                Redraw();
            }
        }

        /// <summary>
        /// GradientDrawable corner radii take eight values, an x/y pair for each corner in the
        /// order top-left, top-right, bottom-right, bottom-left. Left rounds its two left corners
        /// by 4dp, Right rounds its two right corners, and Middle stays square, so the row reads as
        /// one pill.
        /// </summary>
        private void Redraw()
        {
            float[] radii;
            switch (RespondButtonPosition)
            {
                case RespondButtonPosition.Left:
                    radii = new[] { 4.DipToPixels(), 4.DipToPixels(), 0.0f, 0.0f, 0.0f, 0.0f, 4.DipToPixels(), 4.DipToPixels() };
                    break;
                case RespondButtonPosition.Middle:
                    radii = new[] { 0.0f, 0.0f, 0.0f, 0.0f, 0, 0, 0, 0 };
                    break;
                case RespondButtonPosition.Right:
                    radii = new[] { 0.0f, 0.0f, 4.DipToPixels(), 4.DipToPixels(), 4.DipToPixels(), 4.DipToPixels(), 0.0f, 0.0f };
                    break;
                default:
                    throw new ArgumentException(@"Unknown RespondButtonPosition");
            }

            var drawable = new GradientDrawable();
            drawable.SetColor(IsSelected ? RespondSelectedColor : Color.Transparent);
            // The outline always uses the selected color at 1dp, so unselected buttons still show
            // their border.
            drawable.SetStroke(LayoutManager.Size1dp, RespondSelectedColor);
            drawable.SetCornerRadii(radii);

            this.SetBackgroundDrawableExt(drawable);

			SetTextColor(IsSelected ? RespondBackgroundColor : RespondSelectedColor);
        }
    }
}
