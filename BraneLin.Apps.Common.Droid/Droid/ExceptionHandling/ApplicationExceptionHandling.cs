/*
 * Routes unhandled .NET exceptions, Android throwables and unobserved task exceptions to the
 * shared ApplicationExceptionHandler, and supplies a fatal error dialog that ends the process.
 * Initialize subscribes to the three sources once at app start. AlertContext must hold a live
 * Activity for the dialog to appear; when it is null ShowAndExit shows nothing and does not exit.
 * The dialog is built on the GUI thread and its only button calls Environment.Exit.
 */
using BraneLin.Apps.Common.Clipboard;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.ExceptionHandling.Plugins;
using BraneLin.Apps.Common.Localization;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Runtime;
using Android.Widget;
using System.Threading.Tasks;
using BraneLin.Apps.Common.Threading;

namespace BraneLin.Apps.Common.Droid.ExceptionHandling;

/// <summary>
/// Static application exception handling.
/// </summary>
public static class ApplicationExceptionHandling
{
    /// <summary>
    /// Alert box context.
    /// E.g. set current activity.
    /// </summary>
    public static Activity? AlertContext;

    /// <summary>
    /// Must be called on app start.
    /// </summary>
    public static void Initialize()
    {
        // Handlers are added and never removed, so a second call would subscribe each one again
        // and exceptions would be handled twice.
        AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_UnhandledExceptionRaiser;
        TaskScheduler.UnobservedTaskException += ApplicationExceptionHandler.HandleUnobservedTaskException;
    }

    /// <summary>
    /// Handles unhandled exceptions.
    /// </summary>
    private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // ExceptionObject is typed object; a value that is not an Exception arrives as null.
        ApplicationExceptionHandler.HandleUnhandledException(sender, e.ExceptionObject as Exception);
    }

    /// <summary>
    /// Handles unhandled exceptions.
    /// </summary>
    private static void AndroidEnvironment_UnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
    {
        // Marking the throwable handled tells the runtime it was dealt with, so its default
        // unhandled-exception processing is skipped.
        e.Handled = true;
        ApplicationExceptionHandler.HandleUnhandledException(sender, e.Exception);
    }
}

/// <summary>
/// Implementation for showing a fatal error dialog and exiting.
/// </summary>
public class ExceptionFatalDialogAndExitPlugin : ExceptionFatalDialogAndExitPluginBase
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public ExceptionFatalDialogAndExitPlugin(IClipboardHelper clipboardHelper, ILocalizer localizer) : base(clipboardHelper, localizer)
    {
    }

    /// <inheritdoc />
    public override void ShowAndExit(string message)
    {
        // The dialog must be created on the UI thread; the call does not wait, so ShowAndExit
        // returns before the dialog appears.
        ThreadHelper.RunAsyncOnGuiThreadNoWait(() =>
        {
            try
            {
                // Without an Activity context no dialog can be shown, and the process is not
                // exited here.
                if (ApplicationExceptionHandling.AlertContext != null)
                {
                    var text = message + " " + _localizer.GetString("RestartApplicationHint");
                    var titleId = _localizer.GetString("Error");
                    // The button label is fixed text and is not localized, unlike the title and
                    // hint.
                    var btnTextId = "OK";

                    var dialog = new AlertDialog.Builder(ApplicationExceptionHandling.AlertContext).Create()!;
                    dialog.SetTitle(titleId);
                    dialog.SetMessage(text);
                    dialog.SetButton(btnTextId, (c, ev) =>
                    {
                        // Exit code 0 ends the process once the user taps the button.
                        System.Environment.Exit(0);
                    });
                    dialog.Show();
                }
            }
            catch (Exception) { }
        });
    }
}
