/*
 * Shows a platform TimePickerDialog for an optional starting time and passes the chosen hour and
 * minute on as a TimeOnly through TimeSelectedHandler. When no starting time is given, the dialog
 * opens at 12:00. The dialog window uses the app's date and time dialog background drawable.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using AndroidX.Fragment.App;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;
using BraneLin.Apps.Common.DependencyServices;
using PrideTia.Apps.Native.Droid;
using PrideTia.Apps.Native.Droid.Util;
using System;
using static Android.App.TimePickerDialog;
using Resource = _Microsoft.Android.Resource.Designer.Resource;
using Activity = Android.App.Activity;

namespace Controls;

public class NullableTimePickerFragment : DialogFragment, IOnTimeSetListener
{
    TimeOnly? _defaultTime;
    readonly bool _is24HourView;
    
    public event Action <TimeOnly> TimeSelectedHandler;

    /// <summary>
    /// The parameterless constructor leaves the starting time null and the 24-hour flag false, so
    /// the dialog opens at 12:00 in 12-hour mode.
    /// </summary>
    public NullableTimePickerFragment ()
    {
    }

    public NullableTimePickerFragment (TimeOnly? defaultTime, bool is24HourView) 
    {
        _defaultTime = defaultTime;
        _is24HourView = is24HourView;
    }
    
    public override Dialog OnCreateDialog (Bundle savedInstanceState)
    {
        // The 12:00 fallback is written back into the field, so later dialogs from this fragment
        // also start at noon.
        if (!_defaultTime.HasValue)
            _defaultTime = new TimeOnly(12, 0);

        // The fragment passes itself as the listener, which makes the platform dialog call
        // OnTimeSet when the user confirms.
        var timePickerDialog = new TimePickerDialog ((Context)Activity,
            this, 
            _defaultTime.Value.Hour, 
            _defaultTime.Value.Minute, 
            _is24HourView);

        var mainActivity = XDependencyService.Get<IMainActivityAccessor>().MainActivity as Context;
        var background =  mainActivity.Resources.GetColorExt(Resource.Color.datetime_dialog_background);
            
        timePickerDialog.Window.SetBackgroundDrawableResource(Resource.Drawable.bg_datetime_dialog);

        return timePickerDialog;
    }

    public void OnTimeSet(TimePicker view, int hourOfDay, int minute)
    {
        // The new time is built from the hour and minute only, so its seconds are always zero.
        var newTime = new TimeOnly(hourOfDay, minute);
        TimeSelectedHandler?.Invoke (newTime);
    }
}
