/*
 * Contract for disposable dialog fragments that handle the back command.
 */
namespace XCalendarApp.Native.Droid.Dialogs
{
    public interface IDialogFragment : System.IDisposable
    {
        void OnBackCommand();
    }
}
