/*
 * Lists the kinds of content view an IMainContentView can show.
 */
using System.Collections.Generic;

namespace XCalendarApp.ViewModels.Main;
public enum ContentViewType
{
    Month, Week, Day, Year,
    List,
    Invites,
    Search,
}
