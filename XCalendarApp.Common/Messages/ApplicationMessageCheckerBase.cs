/*
 * Base for checkers that produce user messages: GetMessages runs the subclass's AddMessages and
 * remembers, per checker type, whether the last run found any, so messages are flagged new only
 * after a run that found none.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using XCalendarApp.Common.Analytics;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.Common.Messages
{
    public abstract class ApplicationMessageCheckerBase : IApplicationMessageChecker
    {
        public abstract string ApplicationMessageCheckerType { get; }
        protected abstract AnalyticsEventAction AnalyticsEventCheckerType { get; }

        /// <summary>
        /// Checks and add any messages that should be presented.
        /// </summary>
        /// <returns>Task if any messages exist</returns>
        protected abstract Task AddMessages(List<IApplicationMessage> messages, bool isNew);

        public async Task<List<IApplicationMessage>> GetMessages()
        {
            var result = new List<IApplicationMessage>();
            try
            {
                var settingKey = "LastCheck_" + ApplicationMessageCheckerType;
                // Example: the first run finds none and stores false; the next run gets isNew
                // true, finds two and stores true; the run after that gets isNew false.
                var hasIdentified = ApplicationSettings.Instance.GetSetting<bool>(settingKey, false);
                await AddMessages(result, !hasIdentified);
                ApplicationSettings.Instance.SetSetting(settingKey, result.Count > 0);
                DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.SystemMessage, AnalyticsEventCheckerType, result.Count.ToString());
            }
            catch (Exception err)
            {
                // On failure the collected list is still returned, and if AddMessages threw, the
                // stored flag keeps its old value.
                GlobalExceptionHandler.HandleUnexpectedError(err);
            }
            return result;
        }
    }
}
