using Android.Views;
using AndroidX.AppCompat.Widget;
using PrideTia.Apps.ViewModels.Interfaces;

namespace PrideTia.Apps.Native.Droid.Dialogs;

/// <summary>
/// Marker interface with no members.
/// </summary>
public interface IDialogFragment 
{
}
