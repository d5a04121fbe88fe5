/*
 * Holds an account's sign-in details and raises PropertyChanged when any of the six backed fields
 * change. Every one of those setters goes through SetProperty. The OAuth token and security status
 * are auto-properties, so changing them raises no notification.
 */
using System.ComponentModel;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.OAuth;
using BraneLin.Apps.Common.Threading;

namespace PrideTia.Apps.Model.Settings
{
  public class AccountSecurityInfo : INotifyPropertyChanged
  {
    private string mEMailAdress;
    private string mDomain;
    private string mUserName;
    private string mPassword;
    private bool mAutoDiscover;
    private string mServerUrl;

    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Returns false and raises nothing when the new value equals the stored one, compared with
    /// object.Equals so strings match by content; CallerMemberName fills in the calling property's
    /// name.
    /// </summary>
    protected bool SetProperty<T>(ref T storage,
      T value, [global::System.Runtime.CompilerServices.CallerMemberName] String propertyName = null)
    {
      if (Equals(storage, value))
      {
        return false;
      }

      storage = value;
      OnPropertyChanged(propertyName);
      return true;
    }

    private void OnPropertyChanged(string propertyName = null)
    {
      // Reads the handler once, and the queued lambda uses that copy, so a subscriber added after
      // this point does not see this change.
      var eventHandler = PropertyChanged;
      if (eventHandler != null)
      {
        // The event fires later on the GUI thread, so the setter returns before listeners run; an
        // exception thrown by a listener goes to the fatal handler and never reaches the setter.
        ThreadHelper.RunAsyncOnGuiThreadNoWait(() =>
        {
          try
          {
            eventHandler(this, new PropertyChangedEventArgs(propertyName));
          }
          catch (Exception ex)
          {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
          }
        });
      }
    }

    public string EMailAdress
    {
      get { return mEMailAdress; }
      set { SetProperty(ref mEMailAdress, value); }
    }

    public string Domain
    {
      get { return mDomain; }
      set { SetProperty(ref mDomain, value); }
    }

    public string UserName
    {
      get { return mUserName; }
      set { SetProperty(ref mUserName, value); }
    }

    public string Password
    {
      get { return mPassword; }
      set { SetProperty(ref mPassword, value); }
    }

    public bool AutoDiscover
    {
      get { return mAutoDiscover; }
      set { SetProperty(ref mAutoDiscover, value); }
    }

    public string ServerUrl
    {
      get { return mServerUrl; }
      set { SetProperty(ref mServerUrl, value); }
    }

    public OAuth2AccessToken OAuth2AccessToken { get; set; }

    public AccountSecurityStatus AccountSecurityStatus { get; set; }
  }
}
