/*
 * Wraps another exception as its inner exception, prefixing the inner message with "Unexpected
 * exception ".
 */
namespace PrideTia.Apps.ViewModels.Dialogs.Debug.HttpHandling;

public class UnexpectedException : Exception
{
    public UnexpectedException(Exception innerException)
        : base("Unexpected exception " + innerException.Message, innerException)
    { }
}
