/*
 * Shows the info dialog with About, Contact us, Download and Debug buttons. OnCreateView wires
 * each button to a handler that runs the matching view model command. The fragment keeps no state
 * of its own, and each handler passes exceptions to the global exception handler.
 */
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Native.ViewModels.Dialogs.Info;
using System;

namespace XCalendarApp.Native.Droid.Dialogs.Info
{
    public class InfoDialogFragment : DialogFragmentBase<InfoDialogVM>
    {
        public InfoDialogFragment(InfoDialogVM vm, System.Threading.SemaphoreSlim waitSemaphore) :
            base(Resource.Layout.Dialog_Info, vm, true, waitSemaphore)
        {
        }

        public override void OnCreateView()
        {
            try
            {
                Button btn_About = layout.FindViewById<Button>(Resource.Id.btnAbout);
                Button btn_Contact = layout.FindViewById<Button>(Resource.Id.btnContactUs);
                Button btn_Download = layout.FindViewById<Button>(Resource.Id.btnDownload);
                Button btn_Debug = layout.FindViewById<Button>(Resource.Id.btnDebug);

                // Handlers are attached in this order; if any lookup returned null, the exception
                // is thrown at that line and the buttons after it stay unwired.
                btn_About.Click += BtnAbout_Click;
                btn_Contact.Click += BtnContact_Click;
                btn_Download.Click += BtnDownload_Click;
                btn_Debug.Click += BtnDebug_Click;
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void BtnAbout_Click(object sender, EventArgs e)
        {
            try
            {
                // Handlers carry no logic beyond the command call, so behaviour changes belong in
                // InfoDialogVM.
                ViewModel.OnAboutCommand();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void BtnDownload_Click(object sender, EventArgs e)
        {
            try
            {
                ViewModel.OnDownloadCommand();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void BtnContact_Click(object sender, EventArgs e)
        {
            try
            {
                ViewModel.OnContactUsCommand();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void BtnDebug_Click(object sender, EventArgs e)
        {
            try
            {
                ViewModel.OnDebugCommand();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
    }
}
