/*
 * Shows the new-features text and a rate prompt in a yes/no alert. If the user accepts, it opens
 * the store review page and records that a rating was requested.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Launching;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.Native.ViewModels.Dialogs.Startup
{
    public class NewFeaturesDialogVM : DialogVMBase
    {
        public async Task Show()
        {
            bool dialogResult = await Alert.ShowQuestion(
                        Localizer.GetString("txtFeatureDescription") + Environment.NewLine + Environment.NewLine + Environment.NewLine +
                        Localizer.GetString("txtRateNow"),
                        Localizer.GetString("titleNewFeaturesDialog"),
                        Localizer.GetString("btnRateNow"),
                        Localizer.GetString("btnClose"));

            // A true result means the Rate Now button was chosen. Close does nothing beyond
            // dismissing the alert.
            if (dialogResult)
            {
                OnRateCommand();
            }
        }

        public void OnRateCommand()
        {
            XDependencyService.Get<IXAppLauncher>().OpenStoreReview();
            // The flag is set right after the store review page is launched, whether or not the
            // user actually leaves a review.
            ApplicationSettings.Instance.ApplicationRateAndReviewRequested = true;
        }
    }
}
