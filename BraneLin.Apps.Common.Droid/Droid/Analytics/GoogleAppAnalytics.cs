/*
 * Sends app analytics events and crash reports to Firebase on Android. Every public tracking
 * method builds a Bundle of GA4-style parameters and hands it to LogEvent, which lazily sets up
 * Crashlytics and the analytics instance on first use. Fatal errors skip LogEvent and go to
 * Crashlytics after the same lazy setup. The two fields are the only shared state, and each is set
 * only after its setup calls succeed, so a failed setup is tried again on the next call. Every
 * method swallows its own exceptions, so tracking never throws to callers.
 */
using BraneLin.Apps.Common.Analytics;
using Firebase.Analytics;
using Firebase.Crashlytics;
using Android.OS;
using BraneLin.Apps.Common.Analytics.Extensions;

namespace BraneLin.Apps.Common.Droid.Analytics;

/// <summary>
/// Application analytics implementation for google services.
/// </summary>
internal class GoogleAppAnalytics : IAppAnalytics
{
    /// <summary>
    /// Passed to SetSessionTimeoutDuration in milliseconds: 10 * 60 * 1000 = 600000 ms.
    /// </summary>
    const long SessionTimeoutMs = 10 * 60 * 1000;   // 10 minutes

    /// <summary>
    /// Null until InitFirebaseAnalytics succeeds; LogEvent calls through ?. so events are dropped
    /// while it stays null.
    /// </summary>
    private FirebaseAnalytics? _firebaseAnalytics;
    /// <summary>
    /// Becomes true once Crashlytics collection is enabled; fatal errors are recorded only when it
    /// is set.
    /// </summary>
    private bool _initCrashAnalytics;

    /// <summary>
    /// Initializes Firebase analytics.
    /// </summary>
    private void InitFirebaseAnalytics()
    {
        try
        {
            // Crashlytics setup runs once per instance and also sends any reports stored from
            // earlier runs.
            if (!_initCrashAnalytics)
            {
                FirebaseCrashlytics.Instance.SetCrashlyticsCollectionEnabled(true);
                FirebaseCrashlytics.Instance.SendUnsentReports();
                _initCrashAnalytics = true;
            }

            // If GetInstance or a setter throws, the field stays null and setup runs again on the
            // next event.
            if (_firebaseAnalytics == null)
            {
                var firebaseAnalytics = FirebaseAnalytics.GetInstance(global::Android.App.Application.Context);
                firebaseAnalytics.SetSessionTimeoutDuration(SessionTimeoutMs);
                firebaseAnalytics.SetAnalyticsCollectionEnabled(true);
                _firebaseAnalytics = firebaseAnalytics;
            }
        }
        catch (Exception) { }
    }

    /// <inheritdoc />
    public void TrackError(Exception exception, bool fatal, string caller, string file, int lineNumber)
    {
        try
        {
            if (!fatal)
            {
                TrackNonFatalException(exception, caller, file, lineNumber);
            }
            else
            {
                // This branch does not go through LogEvent, so setup must be triggered here before
                // Crashlytics is used.
                InitFirebaseAnalytics();
                // If Crashlytics setup threw, the fatal error is dropped without a report.
                if (_initCrashAnalytics)
                {
                    // Custom keys are set before RecordException so the recorded report carries
                    // the call site.
                    FirebaseCrashlytics.Instance.SetCustomKey("appfatal", fatal);
                    FirebaseCrashlytics.Instance.SetCustomKey("caller", caller);
                    FirebaseCrashlytics.Instance.SetCustomKey("file", file);
                    FirebaseCrashlytics.Instance.SetCustomKey("lineNumber", lineNumber);
                    FirebaseCrashlytics.Instance.RecordException(Java.Lang.Throwable.FromException(exception));
                }
            }
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Track as nonfatal exception.
    /// </summary>
    private void TrackNonFatalException(Exception exception, string caller, string file, int lineNumber)
    {
        try
        {
            var dictionary = new Bundle();
            dictionary.PutString("event_category", "exceptions");

            // Every string value passes through ToGa4ParameterValue before it goes into the
            // Bundle.
            dictionary.PutString("type", exception.GetType().FullName!.ToGa4ParameterValue());
            dictionary.PutString("message", exception.Message.ToGa4ParameterValue());
            dictionary.PutString("caller", caller.ToGa4ParameterValue());
            dictionary.PutString("file", file.ToGa4ParameterValue());
            dictionary.PutInt("line_number", lineNumber);
            LogEvent("exception_nonfatal", dictionary);
        }
        catch (Exception) { }
    }

    /// <inheritdoc />
    public void TrackEvent(string eventCategory, string eventAction, string? label = null, int value = 0)
    {
        try
        {
            var dictionary = new Bundle();
            // A null category becomes an empty string instead of throwing.
            dictionary.PutString("event_category", (eventCategory ?? "").ToGa4ParameterValue());
            // A null label or a zero value leaves that key out, so an explicit value of 0 is never
            // sent.
            if (label != null)
                dictionary.PutString("event_label", (label ?? "").ToGa4ParameterValue());
            if (value != 0)
                dictionary.PutInt("value", value);

            LogEvent(eventAction, dictionary);
        }
        catch (Exception) { }
    }

    /// <inheritdoc />
    public void TrackTransaction(string transactionId, string productId, decimal price, string currencyCode)
    {
        try
        {
            var bundle = new Bundle();
            bundle.PutString("transaction_id", transactionId.ToGa4ParameterValue());
            bundle.PutString("item_id", productId.ToGa4ParameterValue());
            // Price is narrowed from decimal to float, so amounts with many significant digits are
            // rounded.
            bundle.PutFloat("value", (float)price);
            bundle.PutString("currency", currencyCode.ToGa4ParameterValue());
            LogEvent("purchase", bundle);
        }
        catch (Exception) { }
    }

    /// <inheritdoc />
    public void TrackView(string viewName)
    {
        try
        {
            var dictionary = new Bundle();
            dictionary.PutString("screen_name", viewName.ToGa4ParameterValue());
            LogEvent("screen_view", dictionary);
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Logs event.
    /// </summary>
    private void LogEvent(string eventName, Bundle dictionary)
    {
        try
        {
            InitFirebaseAnalytics();
            // The event name is normalized by ToGa4EventName; for TrackEvent it is the caller's
            // action string.
            _firebaseAnalytics?.LogEvent(eventName.ToGa4EventName(), dictionary);
        }
        catch (Exception) { }
    }
}
