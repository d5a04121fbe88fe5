/*
 * Asks the user to rate the app, either as a bound dialog with three buttons or as a two-button
 * question alert. Rating opens the store review page and sets the persisted
 * ApplicationRateAndReviewRequested flag, and "don't ask again" sets the same flag without opening
 * the store. "Remind me later" only closes, leaving the flag unchanged. Each command ends by
 * closing the dialog.
 */
using System.Threading.Tasks;
using BraneLin.Apps.Common.Analytics;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Launching;
using PrideTia.Apps.ViewModels.Settings;


namespace PrideTia.Apps.ViewModels.Dialogs.Startup;

public class ReviewAppDialogVM : DialogVMBase
{
    private readonly ReviewAppSettings _reviewAppSettings;
	private readonly IAppAnalytics _appAnalytics;

	/// <summary>
	/// The labels are read from the localizer again on every get rather than cached.
	/// </summary>
	public string MessageRateThisApp { get => Localizer.GetString("msgRateThisApp"); }
	public string ButtonLabelRateNow { get => Localizer.GetString("btnRateNow"); }
    public string ButtonLabelRemindMeLater { get => Localizer.GetString("btnRemindMeLater"); }
    public string ButtonLabelDontAskAgain { get => Localizer.GetString("btnDontAskAgain"); }
    
    public ReviewAppDialogVM()
    {
	    _reviewAppSettings = XDependencyService.Get<ReviewAppSettings>();
	    _appAnalytics = XDependencyService.Get<IAppAnalytics>();

        Title = Localizer.GetString("titleRateThisApp");
    }

    public async Task ShowInMessageBoxAlert()
    {
        // The alert offers only two choices, so any false result is handled as remind later.
        if (await Alert.ShowQuestion(MessageRateThisApp, Title, ButtonLabelRateNow, ButtonLabelRemindMeLater))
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
	    // IAppLauncher is resolved on each call here, whereas the settings service is resolved
	    // once in the constructor.
	    var appLauncher = XDependencyService.Get<IAppLauncher>();
	    appLauncher.OpenStoreReview();
	    _reviewAppSettings.ApplicationRateAndReviewRequested = true;
        CloseDialog();
    }
    
    public void OnRemindLaterCommand()
    {
        CloseDialog();
    }
    
    public void OnDontAskMeAgainCommand()
    {
	    _reviewAppSettings.ApplicationRateAndReviewRequested = true;
        CloseDialog();
    }
}
