using System;

namespace PrideTia.Apps.Native.Droid.Dialogs;

/// <summary>
/// Disposable so the owner can release the dialog when closing it.
/// </summary>
public interface IDialogFragment : IDisposable
{
    void OnBackCommand();
}
