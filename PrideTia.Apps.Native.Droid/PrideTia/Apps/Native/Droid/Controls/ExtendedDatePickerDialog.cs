/*
 * Shows a date-picking dialog built from an inflated layout and reports the chosen date through
 * the callback passed to the constructor. Show seeds the picker with the given date or today and
 * optionally sets a minimum date. It then wires four shortcut buttons, each of which reports a
 * date relative to today and dismisses the dialog at once. The OK button reads the picker's own
 * fields instead, and Cancel reports nothing.
 */
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.Extensions;

namespace PrideTia.Apps.Native.Droid.Controls;

public class ExtendedDatePickerDialog(Action<DateOnly> setDate)
{
    /// <summary>
    /// Rejecting null here means every button handler can invoke the callback without checking it.
    /// </summary>
    private readonly Action<DateOnly> _setDate = setDate ?? throw new ArgumentNullException(nameof(setDate));

    public void Show(Context context, DateOnly? currentDate, DateOnly? minimumDate)
    {
        var dialogView = LayoutInflater.From(context)!.Inflate(_Microsoft.Android.Resource.Designer.Resource.Layout.dialog_date_picker, null)!;

        var datePicker = dialogView.FindViewById<DatePicker>(_Microsoft.Android.Resource.Designer.Resource.Id.datePicker)!;

        // A null current date falls back to today.
        datePicker.DateTime = (currentDate ?? DateOnlyExtensions.Today).ToDateTime();

        DayOfWeek? firstDayofWeek = null;
        if (OperatingSystem.IsAndroidVersionAtLeast(21) && firstDayofWeek.HasValue)
        {
            datePicker.FirstDayOfWeek = ConvertToJavaDayOfWeek(firstDayofWeek.Value);
        }

        if (minimumDate.HasValue)
        {
            var minDate = minimumDate.Value.ToDateTime();

            var calendar = Java.Util.Calendar.Instance!;
            // Clearing first zeroes the time fields, so MinDate lands at the start of that day
            // rather than at the current time.
            calendar.Clear();
            // Java Calendar months are zero-based, so March 2024 is set as (2024, 2, day).
            calendar.Set(minDate.Year, minDate.Month - 1, minDate.Day);

            datePicker.MinDate = calendar.TimeInMillis;
        }

        var btnToday = dialogView.FindViewById<Android.Widget.Button>(_Microsoft.Android.Resource.Designer.Resource.Id.btnToday)!;
        var btnTomorrow = dialogView.FindViewById<Android.Widget.Button>(_Microsoft.Android.Resource.Designer.Resource.Id.btnTomorrow)!;
        var btnDayAfterTomorrow = dialogView.FindViewById<Android.Widget.Button>(_Microsoft.Android.Resource.Designer.Resource.Id.btnDayAfterTomorrow)!;
        var btn7days = dialogView.FindViewById<Android.Widget.Button>(_Microsoft.Android.Resource.Designer.Resource.Id.btn7days)!;

        // Computed once when the dialog opens, so the weekday name on the button and the date its
        // click reports stay the same.
        var dayAfterTomorrow = DateTime.Today.SetKind(DateTimeKind.Unspecified).AddDays(2).ToDateOnly();
        btnDayAfterTomorrow.Text = dayAfterTomorrow.ToString("dddd").CapitalizeFirstLetter();

        var dialog = new AlertDialog.Builder(context)
            .SetTitle("Select a Date")!
            .SetView(dialogView)!
            .SetPositiveButton("OK", (senderAlert, args) =>
            {
                var selectedDay = datePicker.DayOfMonth;
                // DatePicker.Month is zero-based as well, so 0 for January becomes 1 for DateOnly.
                var selectedMonth = datePicker.Month + 1;
                var selectedYear = datePicker.Year;

                var selectedDate = new DateOnly(selectedYear, selectedMonth, selectedDay);
                _setDate(selectedDate);
            })!
            .SetNegativeButton("Cancel", (senderAlert, args) =>
            {
            })!
            .Create()!;

        // Shortcut buttons report their date directly and close the dialog, ignoring whatever the
        // picker currently shows.
        btnToday.Click += (s, e) =>
        {
            var selectedDate = DateTime.Today.SetKind(DateTimeKind.Unspecified).ToDateOnly();

            _setDate(selectedDate);
            dialog.Dismiss();
        };

        btnTomorrow.Click += (s, e) =>
        {
            var selectedDate = DateTime.Today.SetKind(DateTimeKind.Unspecified).AddDays(1).ToDateOnly();

            _setDate(selectedDate);
            dialog.Dismiss();
        };

        btnDayAfterTomorrow.Click += (s, e) =>
        {
            _setDate(dayAfterTomorrow);
            dialog.Dismiss();
        };

        btn7days.Click += (s, e) =>
        {
            var selectedDate = DateTime.Today.SetKind(DateTimeKind.Unspecified).AddDays(7).ToDateOnly();

            _setDate(selectedDate);
            dialog.Dismiss();
        };

        dialog.Show();
    }

    /// <summary>
    /// Maps to Java's Calendar numbering, where Sunday is 1 and Saturday is 7.
    /// </summary>
    private int ConvertToJavaDayOfWeek(DayOfWeek dayOfWeek)
    {
        return dayOfWeek switch
        {
            DayOfWeek.Sunday => 1,
            DayOfWeek.Monday => 2,
            DayOfWeek.Tuesday => 3,
            DayOfWeek.Wednesday => 4,
            DayOfWeek.Thursday => 5,
            DayOfWeek.Friday => 6,
            DayOfWeek.Saturday => 7,
            _ => throw new ArgumentException()
        };
    }
}
