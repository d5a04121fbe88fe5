/*
 * Serves date-keyed page view models to a paging content view, keeping them in a pool guarded by a
 * lock and refreshing their calendar items when data or view settings change. Subclasses supply
 * the mapping between positions and dates, the page count, page creation, and how and whether each
 * page is refreshed for an update range. GetPage creates pages lazily, and they stay pooled until
 * DestroyPage or DestroyAllPages removes them. The constructor subscribes to model updates,
 * excluded-category changes and birthday colour changes, and Dispose removes those subscriptions.
 * Each of these events starts a background refresh of the pooled pages.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using XCalendarApp.ApplicationControl;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Responsiveness;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Helpers.Extensions;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Data.Views;
using XCalendarApp.Model.Settings;
using XCalendarApp.Model.Updates;
using XCalendarApp.Native.ViewModels.Colors;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Dialogs;
using XCalendarApp.Native.ViewModels.Dialogs.Settings;
using XCalendarApp.Native.ViewModels.Main;
using XCalendarApp.Native.ViewModels.Services;

namespace XCalendarApp.Native.ViewModels.Views.ContentView
{
    public abstract class ContentViewPagesBase<T> : VMBase, IMainContentView
        where T : ContentViewPageBase
    {
        protected IModel mModel;

        public abstract ContentViewType CurrentView { get; }
        public AppDate InitialDate { get; private set; }
        public event Action<AppDate> CurrentDateChanged;
        public event Action<AppDate> ScrollToDateRequested;

        protected List<T> PagesPool { get; set; } = new List<T>();

        protected abstract int PositionCount { get; }

        private int count;
        private bool disposed;

        public ContentViewPagesBase(AppDate initialDate)
        {
            InitialDate = initialDate;
            // PositionCount is abstract, so a subclass's override runs here before that subclass's
            // constructor body, and it must not rely on fields set there.
            count = PositionCount;

            mModel = CalendarApplication.Instance.GetModel();
            mModel.ModelUpdated += mModel_ModelUpdated;
            mModel.ViewSettings.ExcludedCategories.CollectionChanged += ViewedCalendarTypes_CollectionChanged;

            Category.BirthdayColorChanged += Category_CategoryColorChanged;

            // The pool is still empty at this point, so this pass only reaches pages that GetPage
            // adds before the background work takes its snapshot.
            UpdateCalendarItemsInBackground(UpdateRange.All);
        }

        public abstract AppDate GetDate(int position);
        public abstract int GetPagePosition(AppDate dt);

        public int GetPageCount()
        {
            return count;
        }

        /// <summary>
        /// Pages are matched by Date; the first request for a date creates and pools a page, and
        /// later requests return that same instance. Holding the lock across the lookup and the add
        /// keeps two threads from pooling two pages for one date.
        /// </summary>
        public T GetPage(int position)
        {
            var date = GetDate(position);
            lock (PagesPool)
            {
                var matching = PagesPool.Where(m => m.Date == date).FirstOrDefault();
                if (matching == null)
                {
                    matching = CreatePage(date);
                    PagesPool.Add(matching);
                }
                return matching;
            }
        }

        /// <summary>
        /// Only reports the date for the position; the pool is not touched.
        /// </summary>
        public void OnCurrentPositionChangedCommand(int position)
        {
            var date = GetDate(position);
            if (CurrentDateChanged != null)
            {
                CurrentDateChanged(date);
            }
        }

		/// <summary>
		/// Removing a page that is not in the pool does nothing.
		/// </summary>
		public void DestroyPage(T pageVM)
        {
            lock (PagesPool)
            {
                if (PagesPool.Contains(pageVM))
                {
                    PagesPool.Remove(pageVM);
                }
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

        private void ViewedCalendarTypes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateCalendarItemsInBackground(UpdateRange.All);
        }

        /// <summary>
        /// Category's event is static, so this subscription must be removed in Dispose, or the
        /// static event keeps this instance reachable.
        /// </summary>
        private void Category_CategoryColorChanged(object sender, EventArgs e)
        {
            UpdateCalendarItemsInBackground(UpdateRange.All);
        }

        /// <summary>
        /// Returns at once; the refresh runs later on a background thread.
        /// </summary>
        public void UpdateCalendarItemsInBackground(UpdateRange updateRange)
        {
            ApplicationResponsiveness.RunInBackgroundNoWait(() => UpdateCalendarItems(updateRange), "UpdateCalendarItemsInBackground");
        }

        private void UpdateCalendarItems(UpdateRange updateRange)
        {
            // The pool is copied under the lock so that the per-page updates run outside it and do
            // not block GetPage or DestroyPage. A page destroyed meanwhile can still be updated
            // from the copy.
            List<T> snapshot;
            lock (PagesPool)
            {
                snapshot = PagesPool.ToList();
            }
            foreach (var page in snapshot)
            {
                // The subclass decides for each page whether this update range concerns it.
                if (IsUpdated(page, updateRange))
                {
                    UpdateCalendarItems(page, updateRange);
                }
            }
        }

        protected abstract T CreatePage(AppDate dt);

        protected abstract bool IsUpdated(T pageVM, UpdateRange updateRange);
        protected abstract void UpdateCalendarItems(T pageVM, UpdateRange updateRange);

        public void RequestNavigateToDate(AppDate newDate)
        {
            ScrollToDateRequested?.Invoke(newDate);
        }

        #region IDisposable implementation
        /// <summary>
        /// The disposed flag turns repeat calls into no-ops, so the handlers are removed only once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposed)
                return;

            if (disposing)
            {
                mModel.ModelUpdated -= mModel_ModelUpdated;
                mModel.ViewSettings.ExcludedCategories.CollectionChanged -= ViewedCalendarTypes_CollectionChanged;

                Category.BirthdayColorChanged -= Category_CategoryColorChanged;
            }

            disposed = true;
            base.Dispose(disposing);
        }
        #endregion


    }
}
