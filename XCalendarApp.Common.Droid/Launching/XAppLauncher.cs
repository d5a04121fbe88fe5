/*
 * Hands work to other Android apps through intents started from the application context: viewing a
 * URL, composing mail, opening the store page, sharing a link, opening notification settings and
 * sharing a file. Mail goes through OpenUrl, and the store review falls back to OpenUrl with a web
 * link. Most paths report failures to GlobalExceptionHandler, but OpenNotificationSettings and
 * ShareIcs let exceptions reach the caller.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Provider;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Launching;

using Xamarin.Essentials;

namespace XCalendarApp.Common.Droid.Launching
{
    public class XAppLauncher : IXAppLauncher
    {
        public void OpenUrl(string url)
        {
            try
            {
                var uri = Android.Net.Uri.Parse(url);
                var intent = new Intent(Intent.ActionView, uri);
                // NewTask is needed because the activity is started from the application context,
                // not from an Activity.
                intent.AddFlags(ActivityFlags.NewTask);
                Application.Context.StartActivity(intent);
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
        }
        public void OpenMailApp(string to, string subject, string body = "")
        {
            // Only subject and body are escaped, so a subject of 'Hi there' becomes 'Hi%20there';
            // the recipient goes in as given.
            string url = $"mailto:{to}?subject={System.Uri.EscapeDataString(subject)}&body={System.Uri.EscapeDataString(body)}";
            OpenUrl(url);
        }
        public void OpenStoreReview()
        {
            try
            {
                var context = Application.Context;
                var uri = Android.Net.Uri.Parse("market://details?id=" + context.PackageName);
                var intent = new Intent(Intent.ActionView, uri);
                intent.AddFlags(ActivityFlags.NoHistory | ActivityFlags.ClearWhenTaskReset | ActivityFlags.NewTask | ActivityFlags.MultipleTask);

                try
                {
                    context.StartActivity(intent);
                }
                catch (ActivityNotFoundException)
                {
                    // No app handles the market scheme, so the same page is opened through the
                    // browser path.
                    OpenUrl("http://play.google.com/store/apps/details?id=" + context.PackageName);
                }
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
        }
        public void ShareLink(string title, string link)
        {
            try
            {
                var intent = new Intent(Intent.ActionSend);
                intent.SetType("text/plain");
                intent.PutExtra(Intent.ExtraText, link);
                intent.PutExtra(Intent.ExtraSubject, title);
                var chooserIntent = Intent.CreateChooser(intent, title);
                chooserIntent.AddFlags(ActivityFlags.NewTask);
                global::Android.App.Application.Context.StartActivity(chooserIntent);
            }
            catch (Exception ex)
            {
                // A failure here goes to the fatal handler, unlike the other launch methods.
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
        public void OpenNotificationSettings()
        {
            var context = Application.Context;

            Intent intent = new Intent();
            intent.SetAction(Android.Provider.Settings.ActionAppNotificationSettings);
            // The package is given both as these two extras and as ExtraAppPackage below, so
            // settings screens that read either form find it.
            intent.PutExtra("app_package", context.PackageName);
            intent.PutExtra("app_uid", context.ApplicationInfo.Uid);
            intent.PutExtra(Android.Provider.Settings.ExtraAppPackage, context.PackageName);
            intent.AddFlags(ActivityFlags.NewTask);

            Application.Context.StartActivity(intent);
        }
        public async Task ShareIcs(string filename, byte[] data)
        {
            // Writes the bytes into the cache directory first, replacing any file of that name, so
            // the share sheet receives a real file.
            var target = System.IO.Path.Combine(Xamarin.Essentials.FileSystem.CacheDirectory, filename);
            System.IO.File.WriteAllBytes(target, data);

            await Xamarin.Essentials.Share.RequestAsync(new Xamarin.Essentials.ShareFileRequest
            {
                Title = filename,
                File = new Xamarin.Essentials.ShareFile(target),
            });
        }
    }
}
