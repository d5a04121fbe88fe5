/*
 * Contract for a dialog view model: back handling, title, busy state and optional theme colors,
 * plus disposal and change notification.
 */
using System;
using BraneLin.Apps.Common.Drawing;
using PrideTia.Apps.ViewModels.Colors;

namespace PrideTia.Apps.ViewModels.Interfaces
{
    public interface IDialogVM : IVM, IDisposable, System.ComponentModel.INotifyPropertyChanged
    {
        void OnBackCommand();

        String Title { get; }
        
        Color? PrimaryColor { get; }
        ColorBlackWhite? OnPrimaryTextColor { get; }

        Boolean IsBusy { get; }
    }
}
