/*
 * Holds an account's sign-in settings and raises PropertyChanged when one of them changes. Each
 * setter goes through SetProperty, which stores only differing values. SetProperty then queues the
 * notification on the GUI thread without waiting, so handlers run later on that thread and not
 * inside the setter.
 */
using System;
using XCalendarApp.Model.OAuth2;
using XCalendarApp.Common.Responsiveness;
using System.ComponentModel;
using XCalendarApp.Common.ExceptionHandling;
using System.Runtime.CompilerServices;

namespace XCalendarApp.Model.Settings
{

    /// <summary>
    /// Information about the token, received from the AuthenticationService
    /// </summary>
    public class AccountSecurityInfo : INotifyPropertyChanged
    {

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Store the value (if different) and fire the property changed event. Return true is changed.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="storage"></param>
        /// <param name="value"></param>
        /// <param name="propertyName"></param>
        /// <returns></returns>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName]String propertyName = null)
        {
            // Uses object.Equals, so assigning a string with the same content again raises no
            // notification and returns false.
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
            // Copies the handler into a local, so the delegate captured by the queued action
            // cannot become null if subscribers are removed in the meantime.
            PropertyChangedEventHandler eventHandler = PropertyChanged;
            if (eventHandler != null)
            {
                // The setter returns before any handler runs. An exception thrown by a handler
                // goes to the fatal error handler and does not reach the setter's caller.
                ApplicationResponsiveness.RunAsyncOnGuiThreadNoWait(() =>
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


        private string mEMailAdress;
        public string EMailAdress
        {
            get { return mEMailAdress; }
            set { SetProperty(ref mEMailAdress, value); }
        }

        private string mDomain;
        public string Domain
        {
            get { return mDomain; }
            set { SetProperty(ref mDomain, value); }
        }

        private string mUserName;
        public string UserName
        {
            get { return mUserName; }
            set { SetProperty(ref mUserName, value); }
        }

        private string mPassword;
        public string Password
        {
            get { return mPassword; }
            set { SetProperty(ref mPassword, value); }
        }

        private bool mAutoDiscover;
        public bool AutoDiscover
        {
            get { return mAutoDiscover; }
            set { SetProperty(ref mAutoDiscover, value); }
        }


        private string mServerUrl;
        public string ServerUrl
        {
            get { return mServerUrl; }
            set { SetProperty(ref mServerUrl, value); }
        }

        /// <summary>
        /// These two are plain auto-properties that do not go through SetProperty, so changing the
        /// token or the status raises no PropertyChanged.
        /// </summary>
        public OAuth2AccessToken OAuth2AccessToken { get; set; }

        public AccountSecurityStatus AccountSecurityStatus { get; set; }
    }
}
