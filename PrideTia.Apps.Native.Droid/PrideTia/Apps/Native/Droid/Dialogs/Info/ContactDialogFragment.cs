/*
 * Contact dialog with three buttons that hand off to the view model. FAQ, feedback and mail each
 * call one command, and nothing else in the layout is bound. As in the other dialogs, exceptions
 * from setup or from a click are passed to the global fatal handler.
 */
using System;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.ViewModels.Dialogs.Info;

namespace PrideTia.Apps.Native.Droid.Dialogs.Info
{
	public class ContactDialogFragment :  DialogFragmentBase<ContactUsDialogVM>
	{
		public ContactDialogFragment ()
			: base (Resource.Layout.DialogContact)
		{
		}

		public override void OnCreateView()
		{
			try
			{
				var btnFAQ = layout.FindViewById<Android.Widget.Button> (Resource.Id.btnFAQ);
				var btnFeedback = layout.FindViewById<Android.Widget.Button> (Resource.Id.btnFeedback);
				var btnMailUs = layout.FindViewById<Android.Widget.Button> (Resource.Id.btnMailUs);

				// Handlers are attached in OnCreateView, so they bind to the buttons of the layout
				// this fragment inflated.
				btnFAQ.Click += BtnFAQ_Click;
				btnFeedback.Click += BtnFeedback_Click;
				btnMailUs.Click += BtnMailUs_Click;
			}
			catch (Exception e)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
			}

		}

		private void BtnFAQ_Click(object sender, EventArgs e)
		{
			try
			{
				// The sender and event arguments are not used; the command takes no input.
				ViewModel.OnFAQCommand();
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}

		private void BtnFeedback_Click(object sender, EventArgs e)
		{
			try
			{
				ViewModel.OnFeedbackCommand();
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}

		private void BtnMailUs_Click(object sender, EventArgs e)
		{
			try
			{
				ViewModel.OnMailCommand();
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}
	}
}
