/*
 * Persists whether an app review was already requested. The value is stored under the property's
 * own name and defaults to false when unset.
 */
using BraneLin.Apps.Common.Settings;

namespace PrideTia.Apps.ViewModels.Settings;

public class ReviewAppSettings(IAppSettings settings)
{
    public bool ApplicationRateAndReviewRequested
    {
        get => settings.GetSetting(nameof(ApplicationRateAndReviewRequested), false);
        set => settings.SetSetting(nameof(ApplicationRateAndReviewRequested), value);
    }
}
