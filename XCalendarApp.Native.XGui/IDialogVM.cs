/*
 * Contract for dialog view models that are disposable, raise property changes, and expose title,
 * busy state and back handling.
 */
using System;
using System.ComponentModel;

namespace XCalendarApp.Native.XGui
{
    public interface IDialogVM : IVM, IDisposable, INotifyPropertyChanged
    {
        void OnBackCommand();
        string Title { get; }
        bool IsBusy { get; }
    }
}
