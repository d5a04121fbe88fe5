/*
 * Backs the rate-this-app prompt. It can be shown as a dialog with three buttons or, through
 * ShowInMessageBoxAlert, as a two-button alert. Each choice sends an analytics event to
 * DallaLinAnalytics under the Setup category and AppReview action, with the choice as label and 0
 * as value, and then closes the dialog. Rate and don't-ask both set
 * ApplicationRateAndReviewRequested; remind-later leaves it unchanged.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using XCalendarApp.Common.Analytics;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Launching;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Logging;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.Native.ViewModels.Dialogs.Startup
{
    public class ReviewAppDialogVM : DialogVMBase
    {
        public string MessageRateThisApp { get { return Localizer.GetString("msgRateThisApp"); } }
        public string ButtonLabelRateNow { get { return Localizer.GetString("btnRateNow"); } }
        public string ButtonLabelRemindMeLater { get { return Localizer.GetString("btnRemindMeLater"); } }
        public string ButtonLabelDontAskAgain { get { return Localizer.GetString("btnDontAskAgain"); } }

        public ReviewAppDialogVM()
        {
            this.Title = Localizer.GetString("titleRateThisApp");
        }

        public async Task ShowInMessageBoxAlert()
        {
            // The alert has only two buttons, so any answer other than Rate Now counts as
            // remind-later.
            bool dialogResult = await Alert.ShowQuestion(this.MessageRateThisApp, this.Title, this.ButtonLabelRateNow, this.ButtonLabelRemindMeLater);

            if (dialogResult)
            {
                OnRateCommand();
            }
            else
            {
                OnRemindLaterCommand();
            }
        }

        public void OnRateCommand()
        {
            XDependencyService.Get<IXAppLauncher>().OpenStoreReview();
            DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.Setup, AnalyticsEventAction.AppReview, "RateNow", 0);
            ApplicationSettings.Instance.ApplicationRateAndReviewRequested = true;
            this.CloseDialog();
        }

        public void OnRemindLaterCommand()
        {
            // The rate-and-review flag is left as it was here, unlike the other two choices.
            DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.Setup, AnalyticsEventAction.AppReview, "RemindLater", 0);
            this.CloseDialog();
        }

        public void OnDontAskMeAgainCommand()
        {
            // Sets the same flag as rating does, but the store review page is never opened.
            ApplicationSettings.Instance.ApplicationRateAndReviewRequested = true;
            DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.Setup, AnalyticsEventAction.AppReview, "DontAskMeAgain", 0);
            this.CloseDialog();
        }
    }
}
