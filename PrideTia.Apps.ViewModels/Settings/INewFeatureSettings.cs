/*
 * Holds the current app release and a settable record of the last release shown.
 */
namespace PrideTia.Apps.ViewModels.Settings;

public interface INewFeatureSettings
{
    String CurrentAppRelease { get; }
    String LastShownAppRelease { get; set; }
}
