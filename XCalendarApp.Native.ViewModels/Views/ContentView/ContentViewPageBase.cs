/*
 * Base for paged content view models, each identified by the date it shows.
 */
using XCalendarApp.Common.Timezones;
using XCalendarApp.Native.ViewModels.Common;

namespace XCalendarApp.Native.ViewModels.Views.ContentView
{
    public abstract class ContentViewPageBase : BindableBase
    {
        public abstract AppDate Date { get; }
    }
}
