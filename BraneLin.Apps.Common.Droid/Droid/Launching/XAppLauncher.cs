/*
 * Launches other apps through Android intents: URLs, mail, store review, link sharing,
 * notification settings and calendar files. Each intent this class starts itself is started from
 * the application context, so each one gets the NewTask flag. OpenUrl, OpenMailApp,
 * OpenStoreReview and ShareLink report failures to the injected exception handler and still return
 * a completed task; CanOpenUrl, OpenNotificationSettings and ShareIcs let exceptions reach the
 * caller.
 */
using Android.Content;
using Android.Net;
using BraneLin.Apps.Common.Clipboard;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Launching;
using System.IO;
using System;
using BraneLin.Apps.Common.Droid.Extensions;
using Uri = Android.Net.Uri;

namespace BraneLin.Apps.Common.Droid.Launching;

internal class XAppLauncher : IAppLauncher
{
    /// <summary>
    /// Receives the errors caught in OpenUrl, OpenStoreReview and ShareLink.
    /// </summary>
    private readonly IExceptionHandler _exceptionHandler;

    /// <summary>
    /// Constructor.
    /// </summary>
    public XAppLauncher(IExceptionHandler exceptionHandler)
    {
        _exceptionHandler = exceptionHandler;
    }

    /// <inheritdoc />
    public Task OpenUrl(string url)
    {
        try
        {
            var uri = Uri.Parse(url);
            var intent = new Intent(Intent.ActionView, uri);
            // Starting an activity from a non-activity context requires NewTask.
            intent.AddFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(intent);
        }
        catch (Exception ex)
        {
            // Failures such as no app handling the URL go to the handler, and the returned task
            // still completes normally.
            _exceptionHandler.HandleUnexpectedError(ex);
        }

        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public Task<bool> CanOpenUrl(string url)
    {
        var uri = Uri.Parse(url);
        // A non-null result means some installed activity can handle ACTION_VIEW for this URI.
        var activities = new Intent(Intent.ActionView, uri).ResolveActivity(Android.App.Application.Context.PackageManager!);
        return Task.FromResult(activities != null);
    }

    /// <inheritdoc />
    public Task OpenMailApp(string to, string subject, string body = "")
    {
        // Subject and body are escaped but the recipient is inserted as is; e.g. a subject of "Hi
        // there" becomes subject=Hi%20there.
        var url = $"mailto:{to}?subject={System.Uri.EscapeDataString(subject)}&body={System.Uri.EscapeDataString(body)}";
        // Errors are handled inside OpenUrl, so a completed task is returned either way.
        OpenUrl(url);
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public Task OpenStoreReview()
    {
        try
        {
            var context = Android.App.Application.Context;
            var uri = Uri.Parse("market://details?id=" + context.PackageName);
            var myAppLinkToMarket = new Intent(Intent.ActionView, uri);
            // These flags keep the store page out of this app's back stack and open it as its own
            // task.
            myAppLinkToMarket.AddFlags(ActivityFlags.NoHistory | ActivityFlags.NewDocument | ActivityFlags.MultipleTask |
                                       ActivityFlags.NewTask);
            try
            {
                context.StartActivity(myAppLinkToMarket);
            }
            catch (ActivityNotFoundException)
            {
                // When no store app can take the market URI, the web listing opens through OpenUrl
                // instead.
                OpenUrl("http://play.google.com/store/apps/details?id=" + context.PackageName);
            }
        }
        catch (Exception ex)
        {
            _exceptionHandler.HandleUnexpectedError(ex);
        }

        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public Task ShareLink(string title, string link)
    {
        try
        {
            var intent = new Intent(Intent.ActionSend);
            intent.SetType("text/plain");
            intent.PutExtra(Intent.ExtraText, link);
            intent.PutExtra(Intent.ExtraSubject, title);

            var chooserIntent = Intent.CreateChooser(intent, title);
            chooserIntent!.AddFlags(ActivityFlags.NewTask);
            Android.App.Application.Context.StartActivity(chooserIntent);
        }
        catch (Exception ex)
        {
            // Unlike the other launch methods, a share failure is reported as fatal.
            _exceptionHandler.HandleUnexpectedErrorFatal(ex);
        }

        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public Task OpenNotificationSettings()
    {
        var context = Android.App.Application.Context;
        var intent = new Intent();
        // Both branches set the same action string; on API 26 and later the named constant is
        // used.
        if (OperatingSystem.IsAndroidVersionAtLeast(26))
        {
            intent.SetAction(Android.Provider.Settings.ActionAppNotificationSettings);
        }
        else
        {
            intent.SetAction("android.settings.APP_NOTIFICATION_SETTINGS");
        }
        // The package and uid extras serve older settings screens, while the APP_PACKAGE extra is
        // the key newer screens read.
        intent.PutExtra("app_package", context.PackageName);
        intent.PutExtra("app_uid", context.ApplicationInfo!.Uid);
        intent.PutExtra("android.provider.extra.APP_PACKAGE", context.PackageName);
        intent.AddFlags(ActivityFlags.NewTask);
        Android.App.Application.Context.StartActivity(intent);
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    public async Task ShareIcs(string filename, byte[] data)
    {
        // The file is written to the cache directory, replacing any file with the same name, and
        // then shared from that path.
        var filePath = Path.Combine(Microsoft.Maui.Storage.FileSystem.CacheDirectory, filename);
        File.WriteAllBytes(filePath, data);
        await Microsoft.Maui.ApplicationModel.DataTransfer.Share.RequestAsync(new Microsoft.Maui.ApplicationModel.DataTransfer.ShareFileRequest
        {
            Title = filename,
            File = new Microsoft.Maui.ApplicationModel.DataTransfer.ShareFile(filePath)
        });
    }
}
