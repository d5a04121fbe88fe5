/*
 * Shows the contact dialog with a toolbar. OnCreateView finds the FAQ, feedback and mail buttons
 * in the inflated dialog_contactus layout and subscribes each one to a handler that calls the
 * matching view model command: OnFAQCommand, OnFeedbackCommand or OnMailCommand. The fragment
 * holds no state of its own. Every step reports exceptions to
 * GlobalExceptionHandler.HandleUnexpectedErrorFatal instead of letting them escape the Android
 * callback.
 */
using System;
using System.Threading;

using Android.Views;
using Android.Widget;

using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Native.Droid.Views.Others;
using XCalendarApp.Native.ViewModels.Dialogs.Info;
using XCalendarApp.Native.XGui;

namespace XCalendarApp.Native.Droid.Dialogs.Info
{
    public class ContactDialogFragment : DialogFragmentBase<ContactUsDialogVM>
    {
        public ContactDialogFragment(ContactUsDialogVM vm, SemaphoreSlim waitSemaphore) 
            : base(Resource.Layout.dialog_contactus, vm, true, waitSemaphore) { }

        /// <summary>
        /// Each call adds one more subscription per button, so running this twice on the same
        /// layout would run each command twice per click.
        /// </summary>
        public override void OnCreateView()
        {
            try
            {
                var btnFaq = layout.FindViewById<Button>(Resource.Id.buttonFAQ);
                var btnFeedback = layout.FindViewById<Button>(Resource.Id.buttonFeedback);
                var btnMailUs = layout.FindViewById<Button>(Resource.Id.buttonMailUs);

                btnFaq.Click += BtnFAQ_Click;
                btnFeedback.Click += BtnFeedback_Click;
                btnMailUs.Click += BtnMailUs_Click;
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }

        private void BtnFAQ_Click(object sender, EventArgs e)
        {
            try
            {
                ViewModel.OnFAQCommand();
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }

        private void BtnFeedback_Click(object sender, EventArgs e)
        {
            try
            {
                ViewModel.OnFeedbackCommand();
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }

        private void BtnMailUs_Click(object sender, EventArgs e)
        {
            try
            {
                ViewModel.OnMailCommand();
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }
    }
}
