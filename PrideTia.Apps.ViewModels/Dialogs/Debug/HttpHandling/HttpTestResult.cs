/*
 * Record holding one HTTP test's name, pass flag and error message.
 */
namespace PrideTia.Apps.ViewModels.Dialogs.Debug.HttpHandling;

record HttpTestResult
{
    public string TestName { get; set; }

    public bool Success { get; set; }

    public string ErrorMessage { get; set; }
}
