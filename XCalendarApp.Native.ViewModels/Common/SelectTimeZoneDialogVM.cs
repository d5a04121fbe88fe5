/*
 * Backs a time-zone picker dialog. The constructor loads all time zones sorted by base UTC offset
 * and wraps each one with the same selection callback. A filter command narrows the bound List,
 * while the unfiltered set is kept for refiltering. The index of the preselected zone is looked up
 * in whatever List currently holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.TimeZones;
using XCalendarApp.Native.ViewModels.Dialogs;

namespace XCalendarApp.Native.ViewModels.Common
{
    public class SelectTimeZoneDialogVM : DialogVMBase
    {
        public TimeZoneVM SelectedItem { get; private set; }
        /// <summary>
        /// The unfiltered master list; each filter starts again from it, so narrowing can be undone
        /// by typing less.
        /// </summary>
        List<TimeZoneVM> all;

        List<TimeZoneVM> list;

        public List<TimeZoneVM> List
        {
            get
            {
                return list;
            }
            set
            {
                SetProperty(ref list, value);
            }
        }

        public void OnFilterCommand(string newText)
        {
            // Matches case-insensitively anywhere in Title or SubTitle. An empty string matches
            // every zone, restoring the full list.
            List = all.Where(
                tz => tz.Title.IndexOf(newText, StringComparison.OrdinalIgnoreCase) >= 0 ||
                      tz.SubTitle.IndexOf(newText, StringComparison.OrdinalIgnoreCase) >= 0
                      ).ToList();
        }

        public int SelectedIndex
        {
            get
            {
                if (SelectedItem != null)
                {
                    // Matches by DallaLinId within the current, possibly filtered, List. The
                    // result is -1 when no item is preselected or the filter has removed it.
                    return List.FindIndex(vm => vm.TimeZone.DallaLinId == SelectedItem.TimeZone.DallaLinId);
                }
                return -1;
            }
        }

        public SelectTimeZoneDialogVM(TimeZoneVM selectedItem, Action<TimeZoneVM> onSelect)
        {
            Title = Localizer.GetString("titleSelectTimeZone");
            SelectedItem = selectedItem;
            // Sorting by BaseUtcOffset ignores daylight saving, so zones are ordered by their
            // standard offset.
            all = TimeZoneHelper.Instance.GetAllTimezones().OrderBy(tz => tz.SystemTimeZoneInfo.BaseUtcOffset).
                Select(tz => new TimeZoneVM(tz, onSelect)).ToList();
            List = all;
        }
    }
}
