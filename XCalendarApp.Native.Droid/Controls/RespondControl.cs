/*
 * Horizontal row of three RespondButtons for accepting, tentatively accepting or declining, acting
 * as a single-choice selector. Setting RsvpStatus selects the matching button without raising
 * Click. A tap selects the tapped button and passes the resulting RsvpType to the Click delegate.
 * Color properties are pushed down to all three buttons through Redraw, and AddButton lays the
 * buttons out as equal thirds.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.Native.Droid.Util;
using XCalendarApp.Common;
using XCalendarApp.Model.Data;
using Orientation = Android.Widget.Orientation;

namespace Controls
{
    public class RespondControl : LinearLayout
	{
		RespondButton btnAccept;
		RespondButton btnTentative;
		RespondButton btnDecline;
		/// <summary>
		/// Public delegate field, invoked only from button taps with the newly chosen RsvpType.
		/// </summary>
		public Action<RsvpType> Click;
		Color respondBackgroundColor = Color.White;
		Color respondSelectedColor = Color.Red;
		RsvpType rsvpStatus;

		/// <summary>
		/// rsvpStatus picks which button starts selected; the attribute-based constructors pass
		/// RsvpType.None, so none is selected.
		/// </summary>
		public RespondControl(Context context, RsvpType rsvpStatus) : base(context)
		{
			Initialize(context, rsvpStatus);
		}

		public RespondControl(nint javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public RespondControl(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize(context, RsvpType.None);
		}

		public RespondControl(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize(context, RsvpType.None);
		}

		public Color RespondBackgroundColor {
			get { return respondBackgroundColor; }
			set {
				respondBackgroundColor = value;
				Redraw();
			}
		}

		public Color RespondSelectedColor {
			get { return respondSelectedColor; }
			set
			{
				respondSelectedColor = value;
				Redraw();
			}
		}

		/// <summary>
		/// Any value other than Accept, Tentative or Decline, such as None, leaves all three
		/// buttons unselected.
		/// </summary>
		public RsvpType RsvpStatus
		{
			get { return rsvpStatus; }
			set
			{
				rsvpStatus = value;
				btnAccept.IsSelected = value == RsvpType.Accept;
				btnTentative.IsSelected = value == RsvpType.Tentative;
				btnDecline.IsSelected = value == RsvpType.Decline;
			}
		}

		void Initialize(Context context, RsvpType rsvpStatus)
		{
			Orientation = Orientation.Horizontal;
			SetPadding(0, 0, 0, 0);

			// Assigning these colors triggers the button's first Redraw, so each button has a
			// background before the control's own color setters are ever used.
			btnAccept = new RespondButton(context, RespondButtonPosition.Left);
			btnAccept.RespondSelectedColor = Color.Red;
			btnAccept.RespondBackgroundColor = Color.White;
			btnAccept.Text = Localizer.GetString("btnAccept");
			btnAccept.Click += BtnRespond_Click;
			btnAccept.Focusable = false;

			btnTentative = new RespondButton(context, RespondButtonPosition.Middle);
			btnTentative.RespondSelectedColor = Color.Red;
			btnTentative.RespondBackgroundColor = Color.White;
			btnTentative.Text = Localizer.GetString("btnTentative");
			btnTentative.Click += BtnRespond_Click;
			btnTentative.Focusable = false;

			btnDecline = new RespondButton(context, RespondButtonPosition.Right);
			btnDecline.RespondSelectedColor = Color.Red;
			btnDecline.RespondBackgroundColor = Color.White;
			btnDecline.Text = Localizer.GetString("btnDecline");
			btnDecline.Click += BtnRespond_Click;
			btnDecline.Focusable = false;

			AddButton(btnAccept);
			AddButton(btnTentative);
			AddButton(btnDecline);

			// Must run after the buttons exist, because the setter dereferences all three.
			RsvpStatus = rsvpStatus;
		}

		private void BtnRespond_Click(object sender, EventArgs e)
		{
			try
			{
                // Exactly one comparison matches when the sender is one of the three buttons, so
                // the checks below leave rsvpType at that button's value. Any other sender yields
                // None.
                btnAccept.IsSelected = sender == btnAccept;
                btnTentative.IsSelected = sender == btnTentative;
                btnDecline.IsSelected = sender == btnDecline;

                var rsvpType = RsvpType.None;

                if (btnAccept.IsSelected)
                    rsvpType = RsvpType.Accept;
                if (btnTentative.IsSelected)
                    rsvpType = RsvpType.Tentative;
                if (btnDecline.IsSelected)
                    rsvpType = RsvpType.Decline;

                Click?.Invoke(rsvpType);
            }
            catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}

		void AddButton(RespondButton button)
		{
			// Width 0 with weight 1 gives each button an equal share of the row width, at a fixed
			// height of 36dp.
			var layoutParams = GenerateDefaultLayoutParams() as LinearLayout.LayoutParams;
			layoutParams.Width = 0;
			layoutParams.Height = 36.DipToPixels();
			layoutParams.TopMargin = 0;
			layoutParams.BottomMargin = 0;
			layoutParams.Weight = 1;

            if (button.RespondButtonPosition == RespondButtonPosition.Middle)
            {
                // Negative 1dp margins pull the middle button under its neighbours, so the
                // adjacent 1dp outlines overlap instead of sitting side by side.
                layoutParams.LeftMargin = (-1).DipToPixels();
                layoutParams.RightMargin = (-1).DipToPixels();
            }
            else
            {
                layoutParams.LeftMargin = 0;
                layoutParams.RightMargin = 0;
            }

            AddView(button, layoutParams);
        }

		void Redraw()
		{
			btnAccept.RespondBackgroundColor = RespondBackgroundColor;
			btnAccept.RespondSelectedColor = RespondSelectedColor;

			btnTentative.RespondBackgroundColor = RespondBackgroundColor;
			btnTentative.RespondSelectedColor = RespondSelectedColor;

			btnDecline.RespondBackgroundColor = RespondBackgroundColor;
			btnDecline.RespondSelectedColor = RespondSelectedColor;
		}
	}
}
