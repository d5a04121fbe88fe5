/*
 * Holds the data for a dialog that lists every known time zone, sorted by base UTC offset, and
 * narrows that list as the user types. Each row is a TimeZoneVM sharing the one onSelect callback,
 * so picking a row is handled there. The full list stays in all, while List holds the currently
 * filtered view.
 */
using PrideTia.Apps.ViewModels.Dialogs;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.TimeZones;

namespace XCalendarApp.ViewModels.Common;

public class SelectTimeZoneDialogVM : DialogVMBase
{
    public TimeZoneVM SelectedItem { get; private set; }

    private List<TimeZoneVM> all;

    private List<TimeZoneVM> list;
    public List<TimeZoneVM> List
    {
        get { return list; }
        set {
            SetProperty(ref list, value);
        }
    }

    public SelectTimeZoneDialogVM(TimeZoneVM selectedItem, Action<TimeZoneVM> onSelect)
    {
        Title = Localizer.GetString("titleSelectTimeZone");
        SelectedItem = selectedItem;
        // OrderBy is a stable sort, so zones with the same base offset keep the order
        // GetAllTimezones returned them in.
        all = TimeZoneHelper.Instance.GetAllTimezones()
            .OrderBy(tz => tz.SystemTimeZoneInfo.BaseUtcOffset)
            .Select(tz => new TimeZoneVM(tz, onSelect))
            .ToList();
        this.List = all;
    }

    public void OnFilterCommand(string newText)
    {
        // Matching is a case-insensitive substring search in either Title or SubTitle. An empty
        // string gives IndexOf 0 and so restores the full list.
        this.List = all.Where(tz => tz.Title.IndexOf(newText, StringComparison.OrdinalIgnoreCase) >= 0 || tz.SubTitle.IndexOf(newText, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
    }

    public int SelectedIndex {
        get {
            if (SelectedItem == null) {
                return -1;
            }

            // The search runs over the filtered List, not all, so it returns -1 when the selected
            // zone is filtered out as well as when nothing is selected; zones are matched by
            // DallaLinId.
            return List.FindIndex(vm => vm.TimeZone.DallaLinId == SelectedItem.TimeZone.DallaLinId);
        }
    }
}
