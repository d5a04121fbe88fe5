/*
 * Contract for a disposable dialog fragment that accepts a back command.
 */
using System;
using Android.Views;
using AndroidX.AppCompat.Widget;
using PrideTia.Apps.ViewModels.Interfaces;

namespace PrideTia.Apps.Native.Droid.Dialogs;

public interface IDialogFragment : IDisposable
{
    void OnBackCommand();
}
