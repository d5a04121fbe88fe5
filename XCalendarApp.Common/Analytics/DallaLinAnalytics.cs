/*
 * Reports app usage (screen views, events, errors and purchase transactions) to a Google Analytics
 * tracker that is looked up on demand, and the two enums supply the fixed category and action
 * names. Views and events are first recorded as an EventIntelliTrace breadcrumb. Each call then
 * fetches the shared tracker through GetTracker, locks on it and forwards the call, and views and
 * events also write a debug log line. When no tracker is registered, nothing is sent, and views
 * still log. The cached tracker is the only shared state, and no call order is needed because each
 * method resolves the tracker itself.
 */
using Plugin.GoogleAnalytics.Abstractions;
using System;
using XCalendarApp.Common.DependencyServices;
using static XCalendarApp.Common.ExceptionHandling.IntelliTrace;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Common.Logging;

namespace XCalendarApp.Common.Analytics
{
  /// <summary>
  /// Only member names leave the app, because TrackEvent sends eventAction.ToString(). Renaming a
  /// member changes the action that is reported, while reordering members changes nothing that is
  /// sent.
  /// </summary>
  public enum AnalyticsEventAction
  {
    SyncStart,
    SyncEnd,
    UIFilter,
    UIStartSync,
    UIToday,
    UIAddNewAppointment,
    UISaveAppointment,
    UIDeleteAppointment,
    UIAddAccount,
    UISemanticZoom,
    ApplicationStart,
    UIFeedback,
    UIRateAndReview,
    UIFaq,
    UIUserVoice,
    UIEmail,
    DeviceInfo,
    TaskStart,
    TaskEnd,
    TaskCancelled,

    AllSyncResult,
    Resume,
    Suspend,
    ChangeBackgroundSyncInterval,
    GoogleManualConfigurationSuccess,
    UIStartBuy,
    UIBought,
    UINotBought,
    ErrorBuyingFeature,
    SelectedTheme,

    NoDatabaseOrOld,
    SyncLockedByGui,
    Start,
    Finished,
    UILocate,
    UINavigateTo,
    UIShowOnMap,
    UIPremiumFeaturesExample,
    UIPremiumFeatureClose,
    ErrorRetrievingPriceInfo,
    UnsupportedAppointmentDetails,
    UnsupportedVerb,
    RegisterDevice,
    RegisterSubscription,
    SyncCalendars,
    UIRateAndReviewNewFeature,
    UIUserVoiceNewFeature,
    UIAlreadyPurchased,
    ProductLicenseBugAlreadyPurchased,
    SubscribeToWebCal,
    ImportICS,
    AccountNotYetMigratedException,
    ConnectOAuthError,
    TryNewOutlook,
    MicrosoftSyncStateGone,
    Invite,
    LaunchOneTask,
    SyncTaskLists,
    SyncTaskItems,
    Cancelling,
    Cancelled,
    LaunchDallaLin,
    UIAddTaskList,
    UIRenameTaskList,
    UIDeleteTaskList,
    UIAddTask,
    UICompleteTask,
    UISortTasksLastModified,
    UISortTasksFirstDueDate,
    UISortTasksAlphabetically,
    UIFilterTasksBoth,
    UIFilterTasksCompleted,
    UIFilterTasksTodo,
    UISaveTask,
    UIDeleteTask,
    ChangeHistoryInterval,
    PrintPreview,
    AppleAppSpecificPasswordMessge,
    AppleAppSpecificPasswordHelpClick,
    HelpDefaultChromeBrowser,
    OAuthBrowserSucces,
    HelpDefaultChromeBrowserClicked,
    BatteryOptimization,
    NotificationsDisabled,
    SDCardInstallation,
    StartupMessage,
    ShowStartupMessage,
    StartupMessageAction,
    EmojiSelected,
    EnableEmoji,
    ChangeICloudBackgroundSyncInterval,
    ChangeCaldavBackgroundSyncInterval,
    ChangeWebcalBackgroundSyncInterval,
    ShareIcs,
    MicrosoftGraphSyncStateGone
  }

  /// <summary>
  /// Categories are also sent by name, so each member's spelling is exactly what appears as the
  /// reported category.
  /// </summary>
  public enum AnalyticsEventCategory
  {
    UserInterface,
    Synchronisation,
    Application,
    SyncTask,
    AutoSyncGui,
    Payments,
    Conversie,
    AppAppointmentProvider,
    Notifications,
    SystemMessage,
    SystemMessageSolver,
    Emoji,
  }

  /// <summary>
  /// Analytics facade: every public method swallows all exceptions so reporting never disturbs the
  /// caller.
  /// </summary>
  public static class DallaLinAnalytics
  {
    /// <summary>
    /// Cached after the first successful lookup; unsynchronised, so concurrent first calls may each
    /// look it up.
    /// </summary>
    private static IXGoogleAnalytics _tracker;

    /// <summary>
    /// Callers run this inside their own try blocks, so a lookup that throws is swallowed with the
    /// rest of the call.
    /// </summary>
    private static IXGoogleAnalytics GetTracker()
    {
      // A null lookup result is not kept, so every later call looks the tracker up again until one
      // has been registered.
      if (_tracker==null)
        _tracker = XDependencyService.Get<IXGoogleAnalytics>();

      return _tracker;
    }

    /// <summary>
    /// Records the view as a breadcrumb and then reports it when a tracker exists.
    /// </summary>
    public static void TrackView(string viewName)
    {
      // Breadcrumb recording is in its own try so its failure still lets the tracker be called.
      try
      {
        // A null viewName throws here and is swallowed; the tracker call below still runs.
        EventIntelliTrace.AddInfo(ExceptionHandling.IntelliAction.View, viewName.ToString());
      }
      catch (Exception)
      {
      }

      try
      {
        IXGoogleAnalytics tracker = GetTracker();
        if (tracker != null)
        {
          // Serialises calls on the shared tracker instance.
          lock (tracker)
          {
            tracker.TrackView(viewName);
          }
        }
        // Logged even when no tracker is available.
        Logger.LogDebug(Module.Analytics, "TrackView() " + viewName);
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// The breadcrumb keeps only the action name, while category, label and value go to the tracker
    /// and the debug log. For example, (Synchronisation, SyncEnd, null, 0) logs "TrackEvent()
    /// Synchronisation-SyncEnd--0".
    /// </summary>
    public static void TrackEvent(AnalyticsEventCategory eventCategory, AnalyticsEventAction eventAction, string label = null, int value = 0)
    {
      try
      {
        EventIntelliTrace.AddInfo(ExceptionHandling.IntelliAction.Event, eventAction.ToString());
      }
      catch (Exception)
      {
      }

      try
      {
        IXGoogleAnalytics tracker = GetTracker();
        if (tracker != null)
        {
          lock (tracker)
          {
            tracker.TrackEvent(eventCategory.ToString(), eventAction.ToString(), label, value);
            // Logged only when a tracker exists; a null label is shown as empty.
            Logger.LogDebug(Module.Analytics, string.Format("TrackEvent() {0}-{1}-{2}-{3}", eventCategory, eventAction, label ?? "", value));
          }
        }
      }
      catch (Exception)
      {
      }
    }
    /// <summary>
    /// Takes the same path as the enum overload, for category and action names that are not enum
    /// members. The strings are passed through unchanged.
    /// </summary>
    public static void TrackEvent(string eventCategory, string eventAction, string label = null, int value = 0)
    {
      try
      {
        EventIntelliTrace.AddInfo(ExceptionHandling.IntelliAction.Event, eventAction);
      }
      catch (Exception)
      {
      }

      try
      {
        IXGoogleAnalytics tracker = GetTracker();
        if (tracker != null)
        {
          lock (tracker)
          {
            tracker.TrackEvent(eventCategory, eventAction, label, value);
            Logger.LogDebug(Module.Analytics, string.Format("TrackEvent() {0}-{1}-{2}-{3}", eventCategory, eventAction, label ?? "", value));
          }
        }
      }
      catch (Exception)
      {
      }
    }

    public static void TrackError(Exception ex, bool fatal, string caller, string file, int lineNumber)
    {
      try
      {
        IXGoogleAnalytics tracker = GetTracker();
        if (tracker != null)
        {
          lock (tracker)
          {
#pragma warning disable CA1305 // Specify IFormatProvider
            // Message format: "caller() at file:line: " followed by the readable exception text.
            tracker.TrackError(caller + "() at " + file + string.Format(":{0}: ", lineNumber)
                                      + ex.ToReadableString(), fatal);
#pragma warning restore CA1305 // Specify IFormatProvider
          }
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Unlike views and events, errors and transactions leave no breadcrumb.
    /// </summary>
    public static void TrackTransaction(string transactionId, string productId, decimal price, string currencyCode)
    {
      // Price and currency code are handed to the tracker as given, with no conversion here.
      try
      {
        IXGoogleAnalytics tracker = GetTracker();
        if (tracker != null)
        {
          lock (tracker)
          {
            tracker.TrackTransaction(transactionId, productId, price, currencyCode);
          }
        }
      }
      catch (Exception)
      {
      }
    }
  }
}
