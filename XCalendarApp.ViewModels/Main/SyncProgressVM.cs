/*
 * Mirrors the model's syncing flag as a bindable IsSyncing property: the constructor copies the
 * current value, and every SyncStatusChanged event copies it again. Dispose detaches the handler
 * and drops the model reference; a second call does nothing because the reference is then null.
 */
using BraneLin.Apps.Common.DependencyServices;
using XCalendarApp.Model;
using PrideTia.Apps.ViewModels.Common;

namespace XCalendarApp.ViewModels.Main;

public class SyncProgressVM : BindableBase
{
    private IModel mModel;

    private bool isSyncing = false;
    public bool IsSyncing
    {
        get { return isSyncing; }
        set { SetProperty(ref isSyncing, value); }
    }

    public SyncProgressVM()
    {
        mModel = XDependencyService.Get<IModel>();
        IsSyncing = mModel.IsSyncing;
        mModel.SyncStatusChanged += mModel_SyncStatusChanged;
    }

    private void mModel_SyncStatusChanged(object sender, EventArgs e)
    {
        IsSyncing = mModel.IsSyncing;
    }

    public void Dispose()
    {
        if (mModel != null)
        {
            mModel.SyncStatusChanged -= mModel_SyncStatusChanged;
            mModel = null;
        }
    }
}
