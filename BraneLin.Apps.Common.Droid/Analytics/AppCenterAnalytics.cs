namespace BraneLin.Apps.Common.Analytics;

using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

/// <summary>
/// Every public method swallows its own exceptions, so analytics can never fail the caller.
/// </summary>
public class AppCenterAnalytics : IAppAnalytics
{
    public void TrackError(Exception exception, bool fatal, string caller, string file, int lineNumber)
    {
        try
        {
            if (fatal)
            {
                // Fatal errors go to Crashes with a Fatal entry that is always "True"; non-fatal
                // ones become analytics events instead.
                var metadata = new Dictionary<string, string>
                {
                   { "Caller",  caller },
                   { "File",  file },
                   { "LineNumber",  lineNumber.ToString() },
                   { "Fatal",  fatal.ToString() },
                };
                Crashes.TrackError(exception, metadata);
            }
            else
            {
                TrackNonFatalException(exception, caller, file, lineNumber);
            }
        }
        catch (Exception)
        {
            //If errors occur during error logging, do nothing as there is nothing to do with it anyway.
        }
    }

    private void TrackNonFatalException(Exception exception, string caller, string file, int lineNumber)
    {
        try
        {
            // Message and type go in as event properties because no exception object is attached
            // to an analytics event.
            var metadata = new Dictionary<string, string>
            {
                { "Message",  exception.Message },
                { "Type",  exception.GetType().FullName! },
                { "Caller", caller ?? "" },
                { "File",  file ?? "" },
                { "LineNumber",  $"{lineNumber}" },
            };
            // All non-fatal errors share one event name; they are told apart only by their
            // properties.
            Analytics.TrackEvent("exception_nonfatal", metadata);
        }
        catch (Exception)
        {
            //If errors occur during error logging, do nothing as there is nothing to do with it anyway.
        }
    }

    public void TrackEvent(string eventCategory, string eventAction, string? label = null, int value = 0)
    {
        try
        {
            Dictionary<string, string> metadata = new Dictionary<string, string>()
            {
                { "Category",  eventCategory.ToString()}
            };

            if (label != null)
            {
                metadata.Add("Label", label);
            }

            // Zero means no value, so a real value of 0 is never sent.
            if (value != 0)
            {
                metadata.Add("Value", value.ToString());
            }

            Analytics.TrackEvent(eventAction.ToString(), metadata);
        }
        catch (Exception)
        {
            //If errors occur during error logging, do nothing as there is nothing to do with it anyway.
        }
    }

    public void TrackTransaction(string transactionId, string productId, decimal price, string currencyCode)
    {
        try
        {
            var metadata = new Dictionary<string, string>
            {
                { "ProductId", productId},
                { "Price", price.ToString()},
                { "CurrencyCode", currencyCode },
            };

            Analytics.TrackEvent("Purchase", metadata);
        }
        catch (Exception)
        {
            //If errors occur during error logging, do nothing as there is nothing to do with it anyway.
        }
    }

    public void TrackView(string viewName)
    {
        try
        {
            var metadata = new Dictionary<string, string>
            {
                { "ViewName", viewName}
            };

            Analytics.TrackEvent("View", metadata);
        }
        catch (Exception)
        {
            //If errors occur during error logging, do nothing as there is nothing to do with it anyway.
        }
    }
}
