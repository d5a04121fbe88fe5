/*
 * Exception whose fixed message says an expected exception did not occur.
 */
namespace PrideTia.Apps.ViewModels.Dialogs.Debug.HttpHandling;

public class ExpectedException : Exception
{
    public ExpectedException() : base("Expected exception but did not happen")
    {
    }
}
