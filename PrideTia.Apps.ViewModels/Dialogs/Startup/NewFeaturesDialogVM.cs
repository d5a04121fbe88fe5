/*
 * Shows the new-features text as a question alert and, if the user accepts, opens the store review
 * page and records that a review was requested. Both services are resolved in the constructor, so
 * they must be registered before this view model is created.
 */
using System.Threading.Tasks;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Launching;
using PrideTia.Apps.ViewModels.Settings;

namespace PrideTia.Apps.ViewModels.Dialogs.Startup;

public class NewFeaturesDialogVM : DialogVMBase
{
    private readonly ReviewAppSettings _reviewAppSettings;
	private readonly IAppLauncher _appLauncher;

	public NewFeaturesDialogVM()
    {
	    _reviewAppSettings = XDependencyService.Get<ReviewAppSettings>();
		_appLauncher = XDependencyService.Get<IAppLauncher>();
    }

    public async Task Show()
    {
	    // Three newlines leave two blank lines between the feature description and the rating
	    // prompt in the single message string.
	    string message = Localizer.GetString("txtFeatureDescription") + System.Environment.NewLine + System.Environment.NewLine +
	                     System.Environment.NewLine + Localizer.GetString("txtRateNow");
	    if (await Alert.ShowQuestion(message, Localizer.GetString("titleNewFeaturesDialog"), Localizer.GetString("btnRateNow"), Localizer.GetString("btnClose")))
	    {
		    OnRateCommand();
	    }
    }
    
    public void OnRateCommand()
    {
	    _appLauncher.OpenStoreReview();
	    // The flag is persisted through ReviewAppSettings, so the request is remembered across
	    // runs.
	    _reviewAppSettings.ApplicationRateAndReviewRequested = true;
    }
}
