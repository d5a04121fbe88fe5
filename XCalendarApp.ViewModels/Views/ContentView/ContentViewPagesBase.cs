/*
 * Maps a fixed count of positions to dates, and lazily creates, caches and drops the page view
 * models for them. Subclasses supply the position count, the date-to-position mapping, page
 * creation, and the per-page refresh. Model updates and changes to the excluded categories each
 * start a background pass. That pass refreshes every pooled page whose range the update touches.
 * PagesPool is locked for lookup, insertion, removal and snapshotting, because refreshes run off
 * the calling thread. Dispose detaches both subscriptions.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Threading;
using PrideTia.Apps.ViewModels;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model;
using XCalendarApp.Model.Updates;
using XCalendarApp.ViewModels.Main;

namespace XCalendarApp.ViewModels.Views.ContentView;


public abstract class ContentViewPagesBase<T> : VMBase, IMainContentView where T : ContentViewPageBase
{
    #region Events

    /// <summary>
    /// Raised with the date of the position the view reports as current.
    /// </summary>
    public event Action<AppDate>? CurrentDateChanged;

    /// <summary>
    /// Raised by RequestNavigateToDate so the view can scroll to that date.
    /// </summary>
    public event Action<AppDate>? ScrollToDateRequested;

    #endregion  Events


    #region Private Members

    protected IModel mModel;

    /// <summary>
    /// Cached page count; positions run from 0 to count - 1.
    /// </summary>
    private int count;

    private bool disposed;
    #endregion  Private Members


    #region IMainContentView Members

    public AppDate InitialDate { get; private set; }

    public abstract Main.ContentViewType CurrentView { get; }



    protected List<T> PagesPool { get; set; } = new List<T>();



    protected abstract int PositionCount { get; }


    public abstract AppDate GetDate(int position);
   
    protected abstract int CalculatePagePosition(AppDate dt);

    protected abstract T CreatePage(AppDate dt);

    protected abstract bool IsUpdated(T pageVM, UpdateRange updateRange);

    protected abstract void UpdateCalendarItems(T pageVM, UpdateRange updateRange);

    #endregion  


    public ContentViewPagesBase(AppDate initialDate)
    {
        this.InitialDate = initialDate;

        // PositionCount is read while the base constructor runs, before any derived constructor
        // body. A subclass value must not depend on fields assigned there.
        this.count = PositionCount;

        // get model
        mModel = XDependencyService.Get<IModel>();

        mModel.ModelUpdated += mModel_ModelUpdated;

        mModel.ViewSettings.ExcludedCategories.CollectionChanged += ViewedCalendarTypes_CollectionChanged;

        // The first refresh runs in the background, so it works on whatever pages are pooled when
        // it executes.
        UpdateCalendarItemsInBackground(UpdateRange.All);
    }



    public int GetPageCount()
    {
        return count;
    }


    /// <summary>
    /// Clamps out-of-range dates to the ends. With count 120, a computed position of -3 gives 0 and
    /// 130 gives 119.
    /// </summary>
    public int GetPagePosition(AppDate dt)
    {
        int position = CalculatePagePosition(dt);

        if (position < 0)
            return 0;

        if (position >= count)
            return count - 1;

        return position;
    }


    /// <summary>
    /// Creation happens inside the lock, so concurrent requests for the same date get one shared
    /// page instead of two pooled copies.
    /// </summary>
    public T GetPage(int position)
    {
        AppDate date = GetDate(position);

        lock (PagesPool)
        {
            // if there is position in the pool
            T pageVM = PagesPool.Where(m => m.Date == date).FirstOrDefault();

            if (pageVM == null)
            {
                pageVM = CreatePage(date);

                PagesPool.Add(pageVM);
            }

            return pageVM;
        }
    }



    public void OnCurrentPositionChangedCommand(int position)
    {
        AppDate date = GetDate(position);

        this.CurrentDateChanged?.Invoke(date);
    }


    public void DestroyPage(T pageVM)
    {
        lock (PagesPool)
        {
            // Destroying a page that is not pooled does nothing.
            if (PagesPool.Contains(pageVM))
                PagesPool.Remove(pageVM);
        }
    }


    public void DestroyAllPages()
    {
        lock (PagesPool)
        {
            PagesPool.Clear();
        }
    }


    private void mModel_ModelUpdated(object sender, ModelUpdateEventArgs e)
    {
        UpdateCalendarItemsInBackground(e.Value);
    }


    private void ViewedCalendarTypes_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        UpdateCalendarItemsInBackground(UpdateRange.All);
    }

    #region Loading Calendar Items in a background

    public void UpdateCalendarItemsInBackground(UpdateRange updateRange)
    {
        // Fire-and-forget, so model and category events return at once while pages refresh on
        // another thread.
        ThreadHelper.RunInBackgroundNoWait(() => UpdateCalendarItems(updateRange), nameof(UpdateCalendarItemsInBackground));
    }


    private void UpdateCalendarItems(UpdateRange updateRange)
    {
        // A snapshot is taken under the lock so the refresh does not hold the lock while querying.
        // Pages added or removed meanwhile cannot disturb the loop.
        List<T> pages;
        lock (PagesPool)
        {
            pages = PagesPool.ToList();
        }

        foreach (T pageVM in pages)
        {
            // Pages whose range the update does not touch keep their current items.
            if (IsUpdated(pageVM, updateRange))
                UpdateCalendarItems(pageVM, updateRange);
        }
    }


    #endregion  Loading Calendar Items in a background


    public void RequestNavigateToDate(AppDate newDate)
    {
        ScrollToDateRequested?.Invoke(newDate);
    }

    /// <summary>
    /// The disposed flag makes repeat calls no-ops. Event handlers are detached only on an explicit
    /// dispose.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposed) return;

        if (disposing)
        {
            mModel.ModelUpdated -= mModel_ModelUpdated;
            mModel.ViewSettings.ExcludedCategories.CollectionChanged -= ViewedCalendarTypes_CollectionChanged;
        }

        disposed = true;

        base.Dispose(disposing);
    }
}
