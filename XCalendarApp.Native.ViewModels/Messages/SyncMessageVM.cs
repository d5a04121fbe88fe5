/*
 * Turns an overall sync result code into a localized one-line status message, which is fixed when
 * the object is constructed.
 */
using System;
using System.Text;
using XCalendarApp.Common;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Data.SyncResults;

namespace XCalendarApp.Native.ViewModels.Messages
{
    public class SyncMessageVM : VMBase
    {
        /// <summary>
        /// Only Success, NoInternetAccess, NoNetworkAccess and Cancelled are mapped. Any other code
        /// makes the constructor throw, so no message object exists for it.
        /// </summary>
        public SyncMessageVM(AllSyncResultCode allSyncResultCode)
        {
            switch (allSyncResultCode)
            {
                case AllSyncResultCode.Success:
                    Message = Localizer.GetString("SyncCompleted");
                    break;

                case AllSyncResultCode.NoInternetAccess:
                    // ToLower uses the current culture and lowercases the whole text, including
                    // its first letter.
                    Message = Localizer.GetString("NoInternetAvailable").ToLower(); // hack to prevent ALL words to start capital
                    break;

                case AllSyncResultCode.NoNetworkAccess:
                    Message = Localizer.GetString("NoNetworkAvailable").ToLower(); // hack to prevent ALL words to start capital
                    break;

                case AllSyncResultCode.Cancelled:
                    Message = Localizer.GetString("SyncCancelled");
                    break;

                default:
                    // The unmapped value is included in the exception text so it can be
                    // identified.
                    throw new ArgumentException("Unknown allSyncResultCode:" + allSyncResultCode);
            }
        }

        public string Message
        {
            get;
            private set;
        }
    }
}
