/*
 * Shows modal Android alert and question dialogs and lets callers await the user's answer. Each
 * public method fills in a localized default title or button texts and passes them to one of two
 * private methods, ShowAlert or ShowQuestion. Those build a MaterialAlertDialog on the GUI thread
 * without waiting for it, then wait asynchronously on a SemaphoreSlim that starts at zero until a
 * button handler releases it. Each dialog is made non-cancelable, so the wait ends only when a
 * button is clicked.
 */
using Android.Content;
using Android.Media;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.Core.App;
using AndroidX.Core.Content;
using Google.Android.Material.Dialog;
using System;
using System.Threading;
using System.Threading.Tasks;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Responsiveness;
using BraneLin.Apps.Common.DependencyServices;
using PrideTia.Apps.ViewModels.Interfaces;

namespace PrideTia.Apps.Native.Droid
{
    public class AlertService : IXAlertService
    {
        /// <summary>
        /// Resolved again on each access, so a dialog is built on whatever main activity is
        /// registered at that moment.
        /// </summary>
        private static MainActivityBase MainActivity => XDependencyService.Get<IMainActivityAccessor>().MainActivity;

        public Task ShowError(string msg, string title = null)
        {
            title = title ?? Localizer.GetString("Error");
            return ShowAlert(msg, title);
        }

        public Task ShowInfo(string msg, string title = null)
        {
            title = title ?? Localizer.GetString("Info");
            return ShowAlert(msg, title);
        }

        public Task ShowWarning(string msg, string title = null)
        {
            title = title ?? Localizer.GetString("Warning");
            return ShowAlert(msg, title);
        }

        private async Task ShowAlert(string msg, string title)
        {
            // Count zero: WaitAsync below waits until the OK handler calls Release.
            SemaphoreSlim lockAlert = new SemaphoreSlim(0);
            try
            {
                AlertDialog alert = null;

                // The lambda runs later on the GUI thread; alert is read only after the wait, by
                // which point the lambda has assigned it.
                ApplicationResponsiveness.RunAsyncOnGuiThreadNoWait(() =>
                {
                    using (var builder = new MaterialAlertDialogBuilder(MainActivity))
                    {
                        alert = builder.Create();
                    }
                    alert.SetCancelable(false);
                    alert.SetTitle(title);
                    alert.SetMessage(msg);
                    alert.SetButton((int)DialogButtonType.Positive, Localizer.GetString("OK"), (object c, DialogClickEventArgs ev) =>
                    {
                        lockAlert.Release();
                    });
                    alert.Show();
                });

                await lockAlert.WaitAsync();
                alert.Dispose();
            }
            finally
            {
                lockAlert?.Dispose();
            }
        }

        /// <summary>
        /// Yes gives true and No gives false; there is no third button.
        /// </summary>
        public async Task<bool> ShowQuestionYesNo(string msg, string title)
        {
            // With cancellable false, both button handlers set result before releasing, so Value
            // is always present here.
            bool value = (await ShowQuestion(msg, title, Localizer.GetString("Yes"), Localizer.GetString("No"), false))!.Value;
            return value;
        }

        public async Task<bool> ShowQuestionOKCancel(string msg, string title)
        {
            bool value = (await ShowQuestion(msg, title, Localizer.GetString("OK"), Localizer.GetString("btnCancel"), false))!.Value;
            return value;
        }

        public async Task<bool?> ShowQuestionYesNoCancel(string msg, string title)
        {
            // The third button is passed as enabled, so a null result means the user chose Cancel.
            bool? value = await ShowQuestion(msg, title, Localizer.GetString("Yes"), Localizer.GetString("No"), true);
            return value;
        }

        public async Task<bool> ShowQuestion(string msg, string title, string trueButtonText, string falseButtonText)
        {
            bool value = (await ShowQuestion(msg, title, trueButtonText, falseButtonText, false))!.Value;
            return value;
        }

        /// <summary>
        /// Returns true for the action button and false for the close button.
        /// </summary>
        public async Task<bool> ShowAlert(string msg, string title, string actionButtonText, string closeButtonText)
        {
            bool value = (await ShowQuestion(msg, title, actionButtonText, closeButtonText, false))!.Value;
            return value;
        }

        private async Task<bool?> ShowQuestion(string msg, string title, string trueButtonText, string falseButtonText, bool cancellable)
        {
            SemaphoreSlim lockAlert = new SemaphoreSlim(0);
            try
            {
                // Stays null unless the Positive or Negative handler sets it, e.g. after a click
                // on the Neutral Cancel button.
                bool? result = null;
                AlertDialog alert = null;

                ApplicationResponsiveness.RunAsyncOnGuiThreadNoWait(() =>
                {
                    using (var builder = new MaterialAlertDialogBuilder(MainActivity))
                    {
                        alert = builder.Create();
                    }
                    alert.SetCancelable(false);
                    alert.SetTitle(title);
                    alert.SetMessage(msg);
                    alert.SetButton((int)DialogButtonType.Positive, trueButtonText, (object c, DialogClickEventArgs ev) =>
                    {
                        result = true;
                        lockAlert.Release();
                    });

                    alert.SetButton((int)DialogButtonType.Negative, falseButtonText, (object c, DialogClickEventArgs ev) =>
                    {
                        result = false;
                        lockAlert.Release();
                    });

                    if (cancellable)
                    {
                        // Releases the wait without touching result, which is how
                        // ShowQuestionYesNoCancel gets null.
                        alert.SetButton((int)DialogButtonType.Neutral, Localizer.GetString("btnCancel"), (object c, DialogClickEventArgs ev) => { lockAlert.Release(); });
                    }

                    alert.Show();
                });

                await lockAlert.WaitAsync();
                // Runs only after a handler has released the semaphore, so the user has already
                // answered.
                alert.Dispose();
                return result;
            }
            finally
            {
                lockAlert?.Dispose();
            }
        }
    }
}
