/*
 * Builds tappable text views for calendar items. CalendarItemButtonHelper makes a rounded, padded
 * background in the item's RSVP-adjusted color, wrapped in a ripple that is always white.
 * Assigning CalendarItemButton<T>.CalendarItemVM applies that background and the item's text.
 * Create builds a clickable button first and only then sets the view model, gravity and optional
 * line limit. A tap records the view as MainActivity's last anchor and runs the item's select
 * command. A long press starts a drag that carries the item's unique ID as plain text. Failures in
 * either handler go to the fatal global handler.
 */
using Android.Content;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.UI.Droid.Util;
using PrideTia.Apps.Native.Droid.Util;
using System;
using XCalendarApp.Native.Droid.Widgets;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.Native.Droid.Views.Main;

namespace XCalendarApp.Native.Droid.Views
{
    public static class CalendarItemButtonHelper
    {
        /// <summary>
        /// maxAlpha is passed through to CalendarItemColorHelper, which also forces a 128 cap for
        /// tentative and not-replied items, so those fill at most half opaque.
        /// </summary>
        public static Android.Graphics.Drawables.Drawable GetDrawable(
            BraneLin.Apps.Common.Drawing.Color xColor,
            XCalendarApp.Model.Data.RsvpType rsvpStatus,
            byte? maxAlpha = null)
        {
            var platformDrawable = new Android.Graphics.Drawables.PaintDrawable(
                CalendarItemColorHelper.GetColor(xColor, rsvpStatus, maxAlpha));

            platformDrawable.SetCornerRadius(LayoutManager.AppointmentCornerRadius);
            // Only the left and right sides get padding, so the text's vertical placement is left
            // to the view itself.
            platformDrawable.SetPadding(paddingHorizontal, 0, paddingHorizontal, 0);

            var drawable = new Android.Graphics.Drawables.RippleDrawable(
                pressedState, platformDrawable, null);

            return drawable;
        }

        /// <summary>
        /// Resolved once, when the class is first used: 4dp on large devices and 2dp otherwise.
        /// </summary>
        static int paddingHorizontal = LayoutManager.IsLargeDevice ? PixelHelper.DipToPixels(4) : PixelHelper.DipToPixels(2);

        /// <summary>
        /// An empty state set matches every state, so this list yields white in all states and the
        /// ripple is always white.
        /// </summary>
        static Android.Content.Res.ColorStateList pressedState = new Android.Content.Res.ColorStateList(new[] { new int[] { } }, new[] { (int)Android.Graphics.Color.White });
    }

    public class CalendarItemButton<T> : TextView where T : CalendarItemBase
    {
        T calendarItemVM;

        public static CalendarItemButton<T> Create(Context context, T calendarItemVM, GravityFlags gravity, int? maxLines = null, int resourceStyle = PrideTia.Apps.Native.Droid.Resource.Style.widget38_thick)
        {
            var retVal = new CalendarItemButton<T>(context, true, resourceStyle);
            // Setting the property here runs its setter, which builds the background and text. The
            // gravity set next replaces the constructor's Left|Top default.
            retVal.CalendarItemVM = calendarItemVM;
            retVal.Gravity = gravity;
            if (maxLines != null) retVal.SetMaxLines((int)maxLines);

            return retVal;
        }

        public T CalendarItemVM
        {
            get { return calendarItemVM; }
            // The value is not checked for null. A null assignment throws as soon as its Color is
            // read, after the field has already been overwritten.
            set
            {
                calendarItemVM = value;

                var platformDrawable = CalendarItemButtonHelper.GetDrawable(calendarItemVM.Color, calendarItemVM.RsvpStatus);


                this.SetBackgroundDrawableExt(platformDrawable);

                this.Text = calendarItemVM.Text;
            }
        }

        public CalendarItemButton(Context context, bool clickable = true, int resourceStyle = PrideTia.Apps.Native.Droid.Resource.Style.widget38_thick) : base(context, null, resourceStyle)
        {
            this.SetTextColor(CalendarItemBase.AppointmentTextColor.ToPlatformColor());
            // The same style resource is passed to the base constructor and applied again as text
            // appearance.
            this.SetTextAppearanceExt(this.Context, resourceStyle);
            this.Gravity = (GravityFlags.Left | GravityFlags.Top);

            // With clickable false no handlers are attached, so the button ignores taps and long
            // presses.
            if (clickable)
            {
                this.Click += new EventHandler(this.CalendarItem_ButtonClick);
                this.LongClick += CalendarItem_LongClick;
            }
        }

        private void CalendarItem_ButtonClick(object sender, EventArgs e)
        {
            try
            {
                // The anchor is stored before the command runs, so it already refers to this view
                // while the command executes.
                MainActivity.Instance.LastAnchor = (View)sender;

                this.CalendarItemVM.OnSelectCommand();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void CalendarItem_LongClick(object sender, View.LongClickEventArgs e)
        {
            try
            {
                var clipData = ClipData.NewPlainText("CalendarItemId", CalendarItemVM.UniqueModelID.ToString());

                // The drag shadow is a copy of this view. No local state is passed and the flags
                // are 0.
                this.StartDragAndDropExt(clipData, new View.DragShadowBuilder(this), null, 0);
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
    }
}
