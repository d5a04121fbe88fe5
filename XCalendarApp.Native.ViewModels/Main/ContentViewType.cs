/*
 * The calendar views that the main content area can show.
 */
using System.Collections.Generic;

namespace XCalendarApp.Native.ViewModels.Main
{
    public enum ContentViewType
    {
        Month,
        Week,
        Day,
        Year,
        List,
        Invites,
        Search
    }
}
