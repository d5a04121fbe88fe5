/*
 * Defines a single back-button callback that answers with a boolean.
 */
namespace BraneLin.Apps.Common.Droid.Interfaces
{
    public interface IBackButtonListener
    {
        bool OnBackButton();
    }
}
