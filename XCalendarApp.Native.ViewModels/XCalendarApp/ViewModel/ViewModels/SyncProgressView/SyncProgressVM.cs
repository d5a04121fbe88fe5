/*
 * Mirrors the model's IsSyncing flag into a bindable property. The constructor copies the current
 * value and subscribes to PropertyChanged, and the handler re-reads the flag only when that
 * property changes. Dispose unsubscribes and drops the model.
 */
using System.ComponentModel;
using XCalendarApp.ApplicationControl;
using XCalendarApp.Model;
using XCalendarApp.Native.ViewModels.Common;

namespace XCalendarApp.ViewModel.ViewModels.SyncProgressView
{
    public class SyncProgressVM : BindableBase
    {
        private IModel mModel;

        private bool isSyncing;
        public bool IsSyncing
        {
            get { return isSyncing; }
            set { SetProperty(ref isSyncing, value, nameof(IsSyncing)); }
        }

        public SyncProgressVM()
        {
            mModel = CalendarApplication.Instance.GetModel();
            // Copied once before subscribing, so the view starts with the current state instead of
            // waiting for a change.
            IsSyncing = mModel.IsSyncing;
            mModel.PropertyChanged += mModel_PropertyChanged;
        }

        private void mModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IModel.IsSyncing))
            {
                IsSyncing = mModel.IsSyncing;
            }
        }

        public void Dispose()
        {
            if (mModel != null)
            {
                mModel.PropertyChanged -= mModel_PropertyChanged;
                // Nulling the model makes a second Dispose call skip the unsubscribe.
                mModel = null;
            }
        }
    }
}
