/*
 * Shows the about dialog with the toolbar enabled in the base constructor. OnCreateView finds the
 * three version title blocks and the two link buttons in the inflated layout, copies the view
 * model's application, OS and environment version strings into the subtitles, and wires the
 * buttons to handlers that forward to the view model. Each step and handler reports exceptions to
 * GlobalExceptionHandler.HandleUnexpectedErrorFatal and does not rethrow them.
 */
using System;
using System.Threading;

using Android.Widget;

using Controls;

using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Native.ViewModels.Dialogs.Info;
using XCalendarApp.Native.XGui;

namespace XCalendarApp.Native.Droid.Dialogs.Info
{
    public class AboutDialogFragment : DialogFragmentBase<AboutDialogVM>
    {
        public AboutDialogFragment(AboutDialogVM vm, SemaphoreSlim waitSemaphore) 
            : base(Resource.Layout.dialog_about, vm, true, waitSemaphore) { }

        /// <summary>
        /// Needs `layout` to already hold the dialog_about content. If an id is not found,
        /// FindViewById gives null, and the following member access throws into the catch below.
        /// </summary>
        public override void OnCreateView()
        {
            try
            {
                var tbApplVersion = layout.FindViewById<TitleBlock>(Resource.Id.titleBlockAppVersion);
                var tbOsVersion = layout.FindViewById<TitleBlock>(Resource.Id.titleBlockOsVersion);
                var tbEnvironmentVersion = layout.FindViewById<TitleBlock>(Resource.Id.titleBlockEnvironmentVersion);

                var btnWebsite = layout.FindViewById<Button>(Resource.Id.buttonWebsite);
                var btnPrivacy = layout.FindViewById<Button>(Resource.Id.buttonPrivacy);

                tbApplVersion.SubTitle = ViewModel.ApplicationVersion;
                tbOsVersion.SubTitle = ViewModel.OsVersion;
                tbEnvironmentVersion.SubTitle = ViewModel.XamarinVersion;

                btnWebsite.Click += BtnWebsite_Click;
                btnPrivacy.Click += BtnPrivacy_Click;
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }

        /// <summary>
        /// The click only forwards to the view model, so the fragment keeps no state of its own
        /// about links.
        /// </summary>
        private void BtnWebsite_Click(object sender, EventArgs e)
        {
            try
            {
                ViewModel.OnWebsiteCommand();
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }

        private void BtnPrivacy_Click(object sender, EventArgs e)
        {
            try
            {
                ViewModel.OnPrivacyPolicyCommand();
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }
    }
}
