/*
 * Base for message checkers. GetMessages supplies a result list and a "new" flag to the subclass's
 * AddMessages, then records in settings whether that check found any messages. The flag is true
 * when the previous check found none or no check has run yet. Failures are reported to the
 * exception handler, and whatever was collected so far is returned.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BraneLin.Apps.Common.Analytics;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Settings;

namespace BraneLin.Apps.Common.Messages;

public abstract class ApplicationMessageCheckerBase : IApplicationMessageChecker
{
    protected readonly IAppAnalytics _appAnalytics;
    private readonly IAppSettings _appSettings;
    protected readonly IExceptionHandler _exceptionHandler;

    public abstract string ApplicationMessageCheckerType { get; }

    protected abstract string AnalyticsEventCheckerType { get; }

    /// <summary>
    /// To be implemented by child classes.
    /// </summary>
    protected abstract Task AddMessages(List<IApplicationMessage> messages, bool isNew);

    public ApplicationMessageCheckerBase(IAppAnalytics appAnalytics, IAppSettings appSettings, IExceptionHandler exceptionHandler)
    {
        _appAnalytics = appAnalytics;
        _appSettings = appSettings;
        _exceptionHandler = exceptionHandler;
    }

    /// <summary>
    /// An example trace: with no stored setting, the default false gives isNew true. Finding 2
    /// messages stores true, so the next call passes isNew false. A later call finding 0 stores
    /// false again.
    /// </summary>
    public async Task<List<IApplicationMessage>> GetMessages()
    {
        var result = new List<IApplicationMessage>();

        try
        {
            // The key is per checker type, so each checker tracks its own last result.
            var settingKey = "LastCheck_" + ApplicationMessageCheckerType;
            var lastCheck = _appSettings.GetSetting(settingKey, false);

            await AddMessages(result, !lastCheck);
            
            // This runs only when AddMessages succeeds, so after an exception the stored flag
            // keeps its earlier value.
            _appSettings.SetSetting(settingKey, result.Count > 0);

        }
        catch (Exception ex)
        {
            // The exception is swallowed, and result may hold messages added before the failure.
            _exceptionHandler.HandleUnexpectedError(ex);
        }

        return result;
    }
}
