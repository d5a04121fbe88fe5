/*
 * Base for bindable view models: SetProperty stores a changed value and raises PropertyChanged,
 * which is dispatched to the GUI thread without waiting.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Threading;

namespace PrideTia.Apps.ViewModels.Common;

public abstract class BindableBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Returns false and raises nothing when the new value Equals the stored one; CallerMemberName
    /// fills in the calling property's name.
    /// </summary>
    protected Boolean SetProperty<T>(ref T storage, T value, [CallerMemberName] String propertyName = null)
    {
        if (Equals(storage, value))
        {
            return false;
        }

        storage = value;
        OnPropertyChanged(propertyName);
        return true;
    }

    protected void OnPropertyChanged(String propertyName = null)
    {
        if (PropertyChanged != null)
        {
            // The handler runs later on the GUI thread, so subscribers may see the event after
            // SetProperty has returned; an exception in a handler goes to the fatal error handler
            // instead of the caller.
            ThreadHelper.RunAsyncOnGuiThreadNoWait(()
                =>
                {
                    try
                    {
                        // Checked for null again because handlers can be removed before the queued
                        // callback runs.
                        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                    }
                    catch (Exception ex)
                    {
                        GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                    }
                });
        }
    }
}
