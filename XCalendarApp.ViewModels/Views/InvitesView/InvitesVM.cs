/*
 * Lists calendar invitations under two tabs: unanswered invites sorted by earliest start, and the
 * invite history sorted by latest start. A reload runs when the model updates, when the excluded
 * categories change or when the tab flag is set. Each reload queries in the background and then
 * assigns Results and ResultsText together on the GUI thread. Dispose removes both event
 * subscriptions, which the constructor adds.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Drawing;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Threading;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Interfaces;
using XCalendarApp.ApplicationControl.Commands.Appointment;
using XCalendarApp.Common;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Updates;
using XCalendarApp.Queries.Invites;
using XCalendarApp.Queries.Views;
using XCalendarApp.ViewModels.Colors;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.ViewModels.Themes;
using Microsoft.Extensions.DependencyInjection;

namespace XCalendarApp.ViewModels.Views.InvitesView;

public class InvitesVM : VMBase, IMainContentView, IVM
{
    public static Color HeaderTextColor => ThemeController.Instance.GetHeaderTextXColor();

    public static Color ChromeTextColor => ThemeController.Instance.GetChromeTextColor();

    public static Color ChromeBackgroundColor => ThemeController.Instance.ChromeTransparentBackgroundColor;

    #region Events

    public event Action<AppDate> CurrentDateChanged;
    public event Action<AppDate> ScrollToDateRequested;

    #endregion

    #region IViewModel

    public ContentViewType CurrentView => ContentViewType.Invites;
    public string Title => Localizer.GetString( "Invites" );
    public string NewTabTitle => Localizer.GetString( "New" );
    public string OldTabTitle => Localizer.GetString( "Old" );

    private bool isNew = true;
    public bool IsNew
    {
        get => isNew;
        // Refresh runs on every set, even when the value does not change.
        set
        {
            SetProperty( ref isNew, value );
            Refresh();
        }
    }

    private List<InvitationVM> results = new List<InvitationVM>();
    public List<InvitationVM> Results
    {
        get => results;
        set => SetProperty( ref results, value );
    }

    public void RequestNavigateToDate(AppDate newDate)
    {
        
    }

    private string resultsText;
    public string ResultsText
    {
        get => resultsText;
        set => SetProperty( ref resultsText, value );
    }

    #endregion

    #region member variables

    protected IModel mModel;

    #endregion

    #region Initialization

    public InvitesVM()
    {
        // The model is resolved through the dependency service and both handlers are attached, so
        // Dispose must run to detach them. The first load starts straight away.
        mModel = XDependencyService.Get<IModel>();
        mModel.ModelUpdated += mModel_ModelUpdated;
        mModel.ViewSettings.ExcludedCategories.CollectionChanged += ViewedCalendarTypes_CollectionChanged;
        
        UpdateCalendarItemsInBackground();
    }

    private void mModel_ModelUpdated( object sender, ModelUpdateEventArgs e )
    {
        UpdateCalendarItemsInBackground();
    }

    private void ViewedCalendarTypes_CollectionChanged( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
    {
        UpdateCalendarItemsInBackground();
    }

    /// <summary>
    /// Refresh is queued without waiting, so event handlers and the constructor return at once.
    /// </summary>
    private void UpdateCalendarItemsInBackground()
    {
        Action a = new Action(() =>
        {
            Refresh();
        } );
        ThreadHelper.RunInBackgroundNoWait( a, nameof(UpdateCalendarItemsInBackground) );
    }

    /// <summary>
    /// This is async void, so any failure is caught here and passed to the fatal handler instead of
    /// reaching a caller. IsNew is read inside the background lambda, so it uses the value current
    /// when the lambda runs.
    /// </summary>
    private async void Refresh()
    {
        try
        {
            List<InvitationVM> results = new List<InvitationVM>();
            // results is captured and replaced inside the lambda, then read after the await.
            await ThreadHelper.RunInBackground( ()=>
            {
                List<InviteDataView> data;
                if( IsNew )
                {
                    data = Mediator.Send<InvitesUnansweredQuery, List<InviteDataView>>( new InvitesUnansweredQuery() );
                    data = data.OrderBy( i => i.AppStartDateTime ).ToList();
                }
                else
                {
                    data = Mediator.Send<InvitesHistoryQuery, List<InviteDataView>>( new InvitesHistoryQuery() );
                    data = data.OrderByDescending( i => i.AppStartDateTime ).ToList();
                }

                results = BuildResult( data );
            }, nameof(Refresh) );

            SetResults( results );
        }
        catch( Exception e )
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal( e );
        }
    }

    private List<InvitationVM> BuildResult(List<InviteDataView> invites)
    {
        List<InvitationVM> items = new List<InvitationVM>();
        foreach( var item in invites )
        {
            // An invite with a nonzero time of day shows its date and short time, while one
            // starting exactly at midnight shows only the date with its day.
            InvitationVM vm = new InvitationVM()
            {
                UniqueModelID = item.UniqueModelID,
                FormattedDateTime = item.AppStartDateTime.TimeOfDay != TimeSpan.FromSeconds(0)
                            ? item.AppStartDateTime.DateTime.ToLongDateShortTime()
                            : item.AppStartDateTime.DateTime.ToApplicationLongDateWithDay(),
                Color = CategoryColors.GetColor( item.CategoryID ),
                RecurringIconVisible = item.IsRecurrence,
                Text = item.Subject,
                Location = item.Location,
                Organizer = item.OrganizerName,
                AppStartDateTime = item.AppStartDateTime,
                AppEndDateTime = item.AppEndDateTime,
                IsDeclineEnabled = item.RsvpStatus != RsvpType.Decline,
                Url = item.RespondUrl,
                RsvpStatus = item.RsvpStatus
            };

            items.Add( vm );
        }

        return items;
    }

    /// <summary>
    /// An empty list gets the localized "NoInvites" text, and otherwise the text is empty. Both
    /// values are assigned in one GUI-thread call.
    /// </summary>
    private void SetResults( List<InvitationVM> invites )
    {
        string resultsText = "";
        if(invites.Count == 0)
        {
            resultsText = Localizer.GetString( "NoInvites" );
        }

        ThreadHelper.RunAsyncOnGuiThreadNoWait( () =>
        {
            Results = invites;
            ResultsText = resultsText;
        } );
    }


    #endregion

    #region Disposal

    private bool disposed = false;
    protected override void Dispose( bool disposing )
    {
        // Repeat calls return early, so the handlers are removed only once.
        if( disposed )
        {
            return;
        }

        if( disposing )
        {
            // Dispose managed resources
            mModel.ModelUpdated -= mModel_ModelUpdated;
            mModel.ViewSettings.ExcludedCategories.CollectionChanged -= ViewedCalendarTypes_CollectionChanged;
        }

        disposed = true;

        base.Dispose( disposing );
    }
    #endregion

    /// <summary>
    /// Holds one invitation row, which adds formatted text, organizer, location, a response URL and
    /// button state to the shared calendar item fields.
    /// </summary>
    public class InvitationVM : CalendarItemBase
    {
        public string FormattedDateTime { get; set; }
        public bool RecurringIconVisible { get; set; }
        public string Location { get; set; }
        public string Organizer { get; set; }
        public string Url { get; set; }
        public bool IsDeclineEnabled { get; set; }

        public void OnGoToDateCommand()
        {
            // Navigation goes to the start date, and the item's length is passed as the duration.
            TimeSpan duration = AppEndDateTime - AppStartDateTime;
            MainVM.Instance.GoToDate( AppStartDateTime.ToAppDate(), duration );
        }

        /// <summary>
        /// Without a URL, the reply command is sent and the requested status is returned. With a
        /// URL, an info message is shown, the URL is opened and the status held before is returned
        /// unchanged.
        /// </summary>
        public async Task<RsvpType> OnSetStatusCommand(RsvpType rsvpType)
        {
            // on some RSVP-systems no 'Decline' or 'Accept' is possible.
            // the only one ist to respond by url
            if( string.IsNullOrWhiteSpace( Url ) )
            {
                Mediator.Send( new SetAppointmentReplyStatusCommand() { UniqueModelID = this.UniqueModelID, RsvpType = rsvpType } );
                return rsvpType;
            }
            else
            {
                await Alert.ShowInfo( Localizer.GetString( "msgRespondByUrl" ) );
                OpenUrl(Url); 

            }

            return RsvpStatus;
        }
    }

}
