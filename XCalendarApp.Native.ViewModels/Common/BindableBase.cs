using System.ComponentModel;
using System.Runtime.CompilerServices;
using XCalendarApp.Common.Diagnostics;
using XCalendarApp.Common.Responsiveness;
using XCalendarApp.Common.Services;

namespace XCalendarApp.Native.ViewModels.Common
{
    /// <summary>
    /// Implementation of <see cref="INotifyPropertyChanged"/> to simplify models.
    /// </summary>
    public abstract class BindableBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Multicast event for property change notifications.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Checks if a property already matches a desired value.  Sets the property and
        /// notifies listeners only when necessary.
        /// </summary>
        /// <typeparam name="T">Type of the property.</typeparam>
        /// <param name="storage">Reference to a property with both getter and setter.</param>
        /// <param name="value">Desired value for the property.</param>
        /// <param name="propertyName">Name of the property used to notify listeners.  This
        /// value is optional and can be provided automatically when invoked from compilers that
        /// support CallerMemberName.</param>
        /// <returns>True if the value was changed, false if the existing value matched the
        /// desired value.</returns>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName]string propertyName = null)
        {
            // Uses object.Equals, so value types are boxed and reference types compare by their
            // Equals override; an equal value raises no event.
            if (Equals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Notifies listeners that a property value has changed.
        /// </summary>
        /// <param name="propertyName">Name of the property used to notify listeners.  This
        /// value is optional.</param>
        protected void OnPropertyChanged(string propertyName = null)
        {
            // Skips the GUI thread round trip when nothing is subscribed.
            if (PropertyChanged != null)
            {
                // Handlers always run on the GUI thread without waiting, so a setter called from a
                // background thread returns before listeners see the change.
                ApplicationResponsiveness.RunAsyncOnGuiThreadNoWait(() =>
                    {
                        try
                        {
                            // Read again inside the callback because handlers may have
                            // unsubscribed before it ran.
                            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                        }
                        catch (System.Exception ex)
                        {
                            XCalendarApp.Common.ExceptionHandling.GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                        }
                    });
            }
        }
    }
}
