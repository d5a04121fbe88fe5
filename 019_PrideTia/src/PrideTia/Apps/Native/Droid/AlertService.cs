using Android.Content;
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
/// Shows modal dialogs on the UI thread and lets callers await the button press. Every dialog
/// is non-cancelable, so only a button press completes the task.
/// </summary>
public class AlertService : IXAlertService
{
    private readonly IMainActivityAccessor _mainActivityAccessor;
    private readonly ILocalizer _localizer;

    public AlertService(IMainActivityAccessor mainActivityAccessor, ILocalizer localizer)
    {
        _mainActivityAccessor = mainActivityAccessor;
        _localizer = localizer;
    }

    public Task ShowError(string msg, string title = null)
    {
        title = title ?? _localizer.GetString("Error");
        return ShowAlert(msg, title);
    }

    public Task ShowInfo(string msg, string title = null)
    {
        title = title ?? _localizer.GetString("Info");
        return ShowAlert(msg, title);
    }

    public Task ShowWarning(string msg, string title = null)
    {
        title = title ?? _localizer.GetString("Warning");
        return ShowAlert(msg, title);
    }

    private async Task ShowAlert(string msg, string title)
    {
        // Starts at zero so that WaitAsync blocks until a button handler releases it.
        SemaphoreSlim lockAlert = new SemaphoreSlim(0);
        try
        {
            AlertDialog alert = null;

            // Posted to the GUI thread without waiting. alert is assigned there before Show,
            // and a button can only be pressed after Show, so alert is set by the time the
            // wait returns.
            ThreadHelper.RunAsyncOnGuiThreadNoWait(() =>
            {
                using (var builder = new MaterialAlertDialogBuilder(_mainActivityAccessor.MainActivity))
                {
                    alert = builder.Create();
                }
                alert.SetCancelable(false);
                alert.SetTitle(title);
                alert.SetMessage(msg);
                alert.SetButton((int)DialogButtonType.Positive, _localizer.GetString("OK"), (object c, DialogClickEventArgs ev) =>
                {
                    lockAlert.Release();
                });
                alert.Show();
            });

            await lockAlert.WaitAsync();
            // Reached only after a button press has released the semaphore.
            alert.Dispose();
        }
        finally
        {
            lockAlert?.Dispose();
        }
    }

    public async Task<bool> ShowQuestionYesNo(string msg, string title)
    {
        // Without the Neutral button, one of the two handlers always sets result before
        // releasing, so Value cannot be null here.
        bool value = (await ShowQuestion(msg, title, _localizer.GetString("Yes"), _localizer.GetString("No"), false))!.Value;
        return value;
    }

    public async Task<bool> ShowQuestionOKCancel(string msg, string title)
    {
        bool value = (await ShowQuestion(msg, title, _localizer.GetString("OK"), _localizer.GetString("btnCancel"), false))!.Value;
        return value;
    }

    public async Task<bool?> ShowQuestionYesNoCancel(string msg, string title)
    {
        bool? value = await ShowQuestion(msg, title, _localizer.GetString("Yes"), _localizer.GetString("No"), true);
        return value;
    }

    public async Task<bool> ShowQuestion(string msg, string title, string trueButtonText, string falseButtonText)
    {
        bool value = (await ShowQuestion(msg, title, trueButtonText, falseButtonText, false))!.Value;
        return value;
    }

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
            // Stays null only when the Neutral cancel button was pressed, which is how
            // ShowQuestionYesNoCancel reports a cancel.
            bool? result = null;
            AlertDialog alert = null;

            ThreadHelper.RunAsyncOnGuiThreadNoWait(() =>
            {
                using (var builder = new MaterialAlertDialogBuilder(_mainActivityAccessor.MainActivity))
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
                    // Releases without setting result, so the caller receives null.
                    alert.SetButton((int)DialogButtonType.Neutral, _localizer.GetString("btnCancel"), (object c, DialogClickEventArgs ev) => { lockAlert.Release(); });
                }

                alert.Show();
            });

            await lockAlert.WaitAsync();
            alert.Dispose();
            return result;
        }
        finally
        {
            lockAlert?.Dispose();
        }
    }
}
