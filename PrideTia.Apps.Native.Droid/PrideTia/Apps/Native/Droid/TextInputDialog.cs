/*
 * Shows a one-line text prompt on the GUI thread and lets the caller await the answer. A semaphore
 * that starts with a count of zero is released once by whichever button is pressed. ShowTextInput
 * awaits that release, disposes the dialog and returns the text captured by the OK handler.
 */
using Android.Content;
using Android.Widget;
using AndroidX.AppCompat.App;
using BraneLin.Apps.Common.Localization;
using BraneLin.Apps.Common.Threading;
using Google.Android.Material.Dialog;
using PrideTia.Apps.ViewModels.Interfaces;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PrideTia.Apps.Native.Droid;

/// <summary>
/// Asks for one line of text in a modal dialog, built like the AlertService dialogs: it is
/// non-cancelable, so only OK or Cancel completes the task.
/// </summary>
public class TextInputDialog : ITextInputDialog
{
    private readonly IMainActivityAccessor _mainActivityAccessor;
    private readonly ILocalizer _localizer;

    public TextInputDialog(IMainActivityAccessor mainActivityAccessor, ILocalizer localizer)
    {
        _mainActivityAccessor = mainActivityAccessor;
        _localizer = localizer;
    }

    /// <summary>
    /// Returns the entered text on OK and null on Cancel.
    /// </summary>
    public async Task<string> ShowTextInput(string title, string hint = null, string initialValue = null)
    {
        // With a count of 0, WaitAsync cannot finish until one of the two button handlers calls
        // Release.
        SemaphoreSlim lockInput = new SemaphoreSlim(0);
        try
        {
            string result = null;
            AlertDialog alert = null;

            // The dialog and its views are created inside this lambda, which ThreadHelper runs on
            // the GUI thread. result and alert are assigned here and are read only after the
            // semaphore has been released.
            ThreadHelper.RunAsyncOnGuiThreadNoWait(() =>
            {
                var mainActivity = _mainActivityAccessor.MainActivity;
                var editText = new EditText(mainActivity);
                editText.Hint = hint;
                editText.Text = initialValue;

                using (var builder = new MaterialAlertDialogBuilder(mainActivity))
                {
                    alert = builder.Create();
                }
                alert.SetCancelable(false);
                alert.SetTitle(title);
                alert.SetView(editText);
                alert.SetButton((int)DialogButtonType.Positive, _localizer.GetString("OK"), (object c, DialogClickEventArgs ev) =>
                {
                    // The text is read at the moment of the click, so it holds what the user
                    // typed, or initialValue if the user changed nothing.
                    result = editText.Text;
                    lockInput.Release();
                });
                alert.SetButton((int)DialogButtonType.Negative, _localizer.GetString("btnCancel"), (object c, DialogClickEventArgs ev) =>
                {
                    lockInput.Release();
                });
                alert.Show();
            });

            await lockInput.WaitAsync();
            // alert is assigned before Show, and a button can only be pressed after Show, so alert
            // is set by the time the wait returns.
            alert.Dispose();
            return result;
        }
        finally
        {
            lockInput?.Dispose();
        }
    }
}
