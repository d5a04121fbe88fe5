/*
 * Platform hand-offs to other apps: URLs, mail, store review, sharing links or ICS calendar data,
 * and notification settings.
 */
using System;
using System.Threading.Tasks;

namespace XCalendarApp.Common.Launching
{
  public interface IXAppLauncher
  {
    void OpenUrl(string url);
    void OpenMailApp(string to, string subject, string body="");
    void OpenStoreReview();
    void ShareLink(string title, string link);
    Task ShareIcs(string filename, Byte[] data);
    void OpenNotificationSettings();
  }
}
