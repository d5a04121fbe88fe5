/*
 * Base view model that gives subclasses static access to the navigation and alert services,
 * resolved from the dependency service on each use, along with a dispose pattern.
 */
using System;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.XGui;

namespace XCalendarApp.Native.ViewModels
{
    public class VMBase : BindableBase, IVM, IDisposable
    {
        private bool disposed;

        protected static IXNavigationManager Navigator
        {
            get { return XCalendarApp.Common.DependencyServices.XDependencyService.Get<IXNavigationManager>(); }
        }
        protected static IXAlertService Alert
        {
            get { return XCalendarApp.Common.DependencyServices.XDependencyService.Get<IXAlertService>(); }
        }

        protected static void Show(IVM vm)
        {
            Navigator.Show(vm);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Subclasses override this to release their own resources; the flag makes the second and
        /// later calls return at once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;
            disposed = true;
        }
    }
}
