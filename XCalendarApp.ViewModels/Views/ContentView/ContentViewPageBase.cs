/*
 * Base for one page of a paged date view. The pager finds pooled pages by comparing their Date.
 */
using PrideTia.Apps.ViewModels.Common;
using XCalendarApp.Common.Timezones.DateTimes;


namespace XCalendarApp.ViewModels.Views.ContentView;


public abstract class ContentViewPageBase : BindableBase
{
    #region Properties

    public abstract AppDate Date { get; }
   
    #endregion  Properties
}
