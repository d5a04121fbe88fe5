/*
 * Wraps one XTimeZone as a selectable row, showing its Windows id as the title and its description
 * as the subtitle. Selecting it reports the row to the callback supplied by the list's owner and
 * then closes the current dialog.
 */
using XCalendarApp.Common.Timezones;
using BraneLin.Apps.Common.DependencyServices;
using PrideTia.Apps.ViewModels.Interfaces;

namespace XCalendarApp.ViewModels.Common;

public class TimeZoneVM
{
    private Action<TimeZoneVM> onSelect;

    public XTimeZone TimeZone { get; private set; }

    public string Title => TimeZone.WindowsTimeZoneId;

    public string SubTitle => TimeZone.Description;

    public TimeZoneVM(XTimeZone timeZone, Action<TimeZoneVM> onSelect)
    {
        TimeZone = timeZone;
        this.onSelect = onSelect;
    }

    public void OnSelectCommand()
    {
        // The callback runs before the dialog is closed, so the owner sees the selection first; a
        // null callback only closes the dialog.
        onSelect?.Invoke(this);
        XDependencyService.Get<INavigationManager>().CloseDialog();
    }
}
