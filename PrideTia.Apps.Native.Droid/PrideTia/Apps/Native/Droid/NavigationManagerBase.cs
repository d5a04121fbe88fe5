/*
 * Turns view models into Android UI. Dialog view models become dialog fragments pushed onto the
 * activity's fragment back stack, and other view models become fragments or show their own
 * snackbars and toasts. Both kinds go through tables of builders keyed by view-model type, which
 * the overridable Create methods fill on first use, and the fragment work is queued onto the GUI
 * thread without waiting. ShowAndWait passes a semaphore through the builder into the dialog, so
 * the caller resumes once it is released. Back presses and closes act on the back stack, where
 * each dialog entry is named with its fragment's tag.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Platform;
using BraneLin.Apps.Common.Threading;
using Google.Android.Material.Snackbar;
using Microsoft.Extensions.DependencyInjection;
using PrideTia.Apps.Native.Droid.Dialogs;
using PrideTia.Apps.Native.Droid.Dialogs.Accounts;
using PrideTia.Apps.Native.Droid.Dialogs.Debug;
using PrideTia.Apps.Native.Droid.Dialogs.Info;
using PrideTia.Apps.Native.Droid.Dialogs.License;
using PrideTia.Apps.Native.Droid.Dialogs.Messages;
using PrideTia.Apps.Native.Droid.Dialogs.Settings;
using PrideTia.Apps.Native.Droid.Dialogs.Sync;
using PrideTia.Apps.ViewModels.Dialogs;
using PrideTia.Apps.ViewModels.Dialogs.Accounts;
using PrideTia.Apps.ViewModels.Dialogs.Debug;
using PrideTia.Apps.ViewModels.Dialogs.Info;
using PrideTia.Apps.ViewModels.Dialogs.License;
using PrideTia.Apps.ViewModels.Dialogs.Messages;
using PrideTia.Apps.ViewModels.Dialogs.Settings;
using PrideTia.Apps.ViewModels.Dialogs.Sync;
using PrideTia.Apps.ViewModels.Dialogs.Startup;
using PrideTia.Apps.ViewModels.Interfaces;
using PrideTia.Apps.ViewModels.SyncMessages;
using PrideTia.Apps.ViewModels.Util;

namespace PrideTia.Apps.Native.Droid
{
    public class NavigationManagerBase : INavigationManager
    {
        /// <summary>
        /// Maps a dialog view-model type to its builder; stays null until the first ShowDialog
        /// calls CreateDialogBuilders.
        /// </summary>
        private DialogBuilders _dialogBuilders;
        /// <summary>
        /// Stays null until the first non-dialog Show calls CreateViewBuilders.
        /// </summary>
        private ViewBuilders _viewBuilders;

        /// <summary>
        /// Read through the accessor on every use, so it follows whichever activity the accessor
        /// holds at that moment.
        /// </summary>
        protected MainActivityBase _mainActivity => _mainActivityAccessor.MainActivity;

        protected readonly IMainActivityAccessor _mainActivityAccessor;
        protected readonly IDeviceInfo _deviceInfo;

        public NavigationManagerBase(IMainActivityAccessor mainActivityAccesor, IDeviceInfo deviceInfo)
        {
            _mainActivityAccessor = mainActivityAccesor;
            _deviceInfo = deviceInfo;
        }

        /// <summary>
        /// Dialog view models go to ShowDialog with no semaphore. Others are tracked and looked up
        /// by exact runtime type, so a subclass of a registered type is not found. A missing
        /// builder throws on the calling thread, while a found one runs later on the GUI thread.
        /// </summary>
        public void Show(IVM vm)
        {
            if (vm is IDialogVM dialogVM)
            {
                ShowDialog(dialogVM, null);
                return;
            }

            vm.AnalyticsTrackView();

            if (_viewBuilders == null)
            {
                CreateViewBuilders();
            }

            if (_viewBuilders.TryGetValue(vm.GetType(), out var viewBuilder))
            {
                ThreadHelper.RunAsyncOnGuiThreadNoWait(() =>
                {
                    var fragment = viewBuilder.Invoke(vm);
                    // The registered view builders show a snackbar or toast themselves and return
                    // null, so nothing is placed in the container.
                    if (fragment == null)
                    {
                        return;
                    }

                    ShowViewFragment(fragment);
                });
                return;
            }

            throw new NotImplementedException("Unable to show ViewModel: " + vm.ToString());
        }

        /// <summary>
        /// The semaphore starts at zero, so WaitAsync completes only after the dialog side calls
        /// Release; it is disposed once the wait ends.
        /// </summary>
        public async Task ShowAndWait(IDialogVM vm)
        {
            using (var waitSemaphore = new SemaphoreSlim(0))
            {
                ShowDialog(vm, waitSemaphore);
                await waitSemaphore.WaitAsync();
            }
        }

        public void CloseDialog()
        {
            // Pops only the newest back-stack entry, which is the most recently shown dialog,
            // popup or not, since both paths in ShowDialogFragment add an entry.
            _mainActivity.SupportFragmentManager.PopBackStack();
            _mainActivity.HideKeyboard();
        }

        public void CloseAllDialogs()
        {
            if (_mainActivity.SupportFragmentManager.BackStackEntryCount > 0)
            {
                // Entry 0 is the oldest; popping inclusively back to its id removes it as well, so
                // with three dialogs open all three close.
                var backStackEntry = _mainActivity.SupportFragmentManager.GetBackStackEntryAt(0);
                _mainActivity.SupportFragmentManager.PopBackStack(backStackEntry.Id, 1); // Pop all the fragments and all their children backstack.
            }

            _mainActivity.HideKeyboard();
        }

        /// <summary>
        /// Returning true tells MainActivityBase.OnBackPressed that the press was consumed; the
        /// dialog's own back command decides whether it closes.
        /// </summary>
        public bool HandleBackPress()
        {
            var dialogFragment = GetCurrentDialogFragment();
            if (dialogFragment != null)
            {
                dialogFragment.OnBackCommand();
                return true;
            }

            return false;
        }



        /// <summary>
        /// Takes the newest back-stack entry and finds its fragment by the entry's name, which
        /// ShowDialogFragment sets to the fragment's tag. Returns null when the stack is empty, no
        /// fragment has that tag, or the fragment is not an IDialogFragment.
        /// </summary>
        protected IDialogFragment GetCurrentDialogFragment()
        {
            IDialogFragment fragment = null;

            if (_mainActivity.SupportFragmentManager.BackStackEntryCount > 0)
            {
                var backStackEntry = _mainActivity.SupportFragmentManager.GetBackStackEntryAt(_mainActivity.SupportFragmentManager.BackStackEntryCount - 1);
                var foundFragment = _mainActivity.SupportFragmentManager.FindFragmentByTag(backStackEntry.Name);
                if (foundFragment != null)
                {
                    fragment = foundFragment as IDialogFragment;
                }
            }

            return fragment;
        }

        private void ShowDialogFragment(AndroidX.Fragment.App.DialogFragment fragment, bool showAsPopup)
        {
            _mainActivity.HideKeyboard();

            // A new GUID for each show keeps tags unique, so two dialogs of the same type can be
            // stacked and GetCurrentDialogFragment still finds the top one.
            string tag = Guid.NewGuid().ToString();
            var transaction = _mainActivity.SupportFragmentManager.BeginTransaction();
            // Popups float as dialogs through DialogFragment.Show, which commits the transaction;
            // otherwise the fragment is added over the dialog container. Both record a back-stack
            // entry named by the tag so Back, CloseDialog and CloseAllDialogs can remove it.
            if (showAsPopup)
            {
                transaction.AddToBackStack(tag);
                fragment.Show(transaction, tag);
            }
            else
            {
                transaction.SetTransition(AndroidX.Fragment.App.FragmentTransaction.TransitFragmentOpen);
                transaction.Add(_mainActivity.ResourceIdDialogFragmentViewContainer, fragment, tag);
                transaction.AddToBackStack(tag);
                // Allowing state loss lets the commit go through even after the activity has saved
                // its state, though such a transaction may not be restored.
                transaction.CommitAllowingStateLoss();
            }
        }

        protected virtual void ShowViewFragment(AndroidX.Fragment.App.Fragment fragment)
        {
            _mainActivity.HideKeyboard();

            var transaction = _mainActivity.SupportFragmentManager.BeginTransaction();
            transaction.SetTransition(AndroidX.Fragment.App.FragmentTransaction.TransitFragmentOpen);
            // Replace swaps out whatever is in the main container and records no back-stack entry,
            // so these views are not reached by CloseDialog or HandleBackPress.
            transaction.Replace(_mainActivity.ResourceIdFragmentViewContainer, fragment);
            transaction.CommitAllowingStateLoss();
        }

        /// <summary>
        /// Each builder receives the view model and the optional wait semaphore and yields the
        /// fragment to show (null for none) plus whether to show it as a popup.
        /// </summary>
        class DialogBuilders : Dictionary<Type, Func<IDialogVM, SemaphoreSlim, Task<(AndroidX.Fragment.App.DialogFragment, bool)>>> { }

        /// <summary>
        /// Overrides have to call this base first: the field is private, and every AddDialog writes
        /// into it, so nothing else can create the table.
        /// </summary>
        protected virtual void CreateDialogBuilders()
        {
            _dialogBuilders = new DialogBuilders();

            // True only on small form factors, so these dialogs float as popups there and fill the
            // dialog container on larger devices.
            AddDialog<AllowNotificationsDialogVM, AllowNotificationsDialogFragment>(_deviceInfo.FormFactor == FormFactorType.Small);
            AddDialog<AboutDialogVM, AboutDialogFragment>(_deviceInfo.FormFactor == FormFactorType.Small);
            AddDialog<InfoDialogVM, InfoDialogFragment>(_deviceInfo.FormFactor == FormFactorType.Small);
            AddDialog<ContactUsDialogVM, ContactDialogFragment>(_deviceInfo.FormFactor == FormFactorType.Small);

            AddDialog<DebugSettingsDialogVM, DebugSettingsDialogFragment>(_deviceInfo.FormFactor == FormFactorType.Small);
            AddDialog<TestColorsDialogVM, TestColorsDialogFragment>(_deviceInfo.FormFactor == FormFactorType.Small);
            AddDialog<ViewLogfileVM, ViewLogfileDialogFragment>(_deviceInfo.FormFactor == FormFactorType.Small);

            // Registrations without an argument take the default false and always go into the
            // dialog container.
            AddDialog<SecurityOptionsSettingsDialogVM, SecurityOptionsSettingsDialogFragment>();

            AddDialog<PurchasePremiumDialogVM, PurchasePremiumDialogFragment>(_deviceInfo.FormFactor == FormFactorType.Small);
            AddDialog<MultiPlatformLicenseStateDialogVM, MultiPlatformLicenseStateDialogFragment>(_deviceInfo.FormFactor == FormFactorType.Small);

            AddDialog<ApplicationMessagesDialogVM, ApplicationMessagesDialogFragment>();
            AddDialog<ApplicationMessageDetailsDialogVM, ApplicationMessageDetailsDialogFragment>();

            AddDialog<SyncResultsDialogVM, SyncResultsDialogFragment>();
            AddDialog<SyncErrorDetailsDialogVM, SyncErrorDetailsDialogFragment>();

            AddDialog<AccountSettingsDialogVM, AccountSettingsDialogFragment>();

            AddDialog<ConnectOAuthWaitingDialogVM, ConnectOAuthWaitingDialogFragment>();
            AddDialog<ConnectExchangeAccountDialogVM, ConnectExchangeAccountDialogFragment>();
            AddDialog<ConnectCaldavAccountDialogVM, ConnectCaldavAccountDialogFragment>();
            AddDialog<ConnectWebCalAccountDialogVM, ConnectWebCalAccountDialogFragment>();
            AddDialog<SingleSignOnAccountDialogVM, SingleSignOnAccountDialogFragment>();

            // Besides building the chooser, this warms up the secure OAuth manager singleton each
            // time the chooser is shown.
            AddDialog<ChooseAccountDialogVM>((vm, waitSemaphore) =>
            {
                var fragment = new ChooseAccountDialogFragment();
                fragment.Init(vm, waitSemaphore);
                ConnectOAuthSecureAccountDialogManager.Instance.Warmup();
                return (fragment, false);
            });

            AddDialog<ConnectOAuthAccountDialogVM>((vm, waitSemaphore) =>
            {
                // The secure flow is shown by the manager rather than a fragment, so null is
                // returned and no back-stack entry is made. The manager receives no semaphore, so
                // a non-null one makes the builder throw.
                if (vm.OAuthSecure)
                {
                    if (waitSemaphore != null)
                    {
                        throw new ArgumentException("Wait not supported for ConnectOAuthSecureAccountDialogManager");
                    }

                    ConnectOAuthSecureAccountDialogManager.Instance.Show(vm);
                    return (null, false);
                }
                else
                {
                    var fragment = new ConnectOAuthAccountDialogFragment();
                    fragment.Init(vm, waitSemaphore);
                    return (fragment, false);
                }
            });

            // These two builders request popup display on every form factor; every other custom
            // builder here returns false.
            AddDialog<MessageBoxDialogVM>((vm, waitSemaphore) => (new MessageBoxDialogFragment(vm, waitSemaphore), true));
            AddDialog<ReviewAppDialogVM>((vm, waitSemaphore) => (new ReviewAppDialogFragment(vm), true));
            // Async builder: awaits the view model's own Show, then releases one waiter so
            // ShowAndWait resumes, and returns no fragment.
            AddDialog<NewFeaturesDialogVM>(async (vm, waitSemaphore) =>
            {
                await vm.Show();
                if (waitSemaphore != null)
                {
                    waitSemaphore.Release(1);
                }

                return (null, false);
            });
        }

        /// <summary>
        /// Creates TFragment with new(), hands it the view model and semaphore through Init, and
        /// reports the showAsPopup value fixed at registration. Dictionary.Add throws
        /// ArgumentException if the view-model type is already registered.
        /// </summary>
        protected void AddDialog<TViewModel, TFragment>(bool showAsPopup = false) 
            where TViewModel : class, IDialogVM 
            where TFragment : DialogFragmentBase<TViewModel>, new()
        {
            _dialogBuilders.Add(typeof(TViewModel), (vm, waitSemaphore) =>
            {
                var fragment = new TFragment();
                fragment.Init((TViewModel)vm, waitSemaphore);
                return Task.FromResult((fragment as AndroidX.Fragment.App.DialogFragment, showAsPopup));
            });
        }

        /// <summary>
        /// Wraps a synchronous custom builder in a completed task so every entry shares the async
        /// signature.
        /// </summary>
        protected void AddDialog<TViewModel>(Func<TViewModel, SemaphoreSlim, (AndroidX.Fragment.App.DialogFragment, bool)> createDialog)
            where TViewModel : class, IDialogVM
        {
            _dialogBuilders.Add(typeof(TViewModel), (vm, waitSemaphore) =>
            {
                var dialogVM = (TViewModel)vm;
                return Task.FromResult(createDialog(dialogVM, waitSemaphore));
            });
        }

        /// <summary>
        /// Passes the builder's own task through unchanged, so ShowDialog awaits whatever work it
        /// does before showing.
        /// </summary>
        protected void AddDialog<TViewModel>(Func<TViewModel, SemaphoreSlim, Task<(AndroidX.Fragment.App.DialogFragment, bool)>> createDialog)
            where TViewModel : class, IDialogVM
        {
            _dialogBuilders.Add(typeof(TViewModel), (vm, waitSemaphore) =>
            {
                var dialogVM = (TViewModel)vm;
                return createDialog(dialogVM, waitSemaphore);
            });
        }

        /// <summary>
        /// Tracking runs before the lookup, so an unregistered type is still tracked before
        /// NotImplementedException is thrown on the calling thread.
        /// </summary>
        protected void ShowDialog(IDialogVM vm, SemaphoreSlim waitSemaphore)
        {
            vm.AnalyticsTrackView();

            if (_dialogBuilders == null)
            {
                CreateDialogBuilders();
            }

            if (_dialogBuilders.TryGetValue(vm.GetType(), out var dialogBuilder))
            {
                ThreadHelper.RunAsyncOnGuiThreadNoWait(async () =>
                {
                    // The builder runs on the GUI thread; for NewFeaturesDialogVM this await lasts
                    // for its whole Show.
                    var (fragment, showAsPopup) = await dialogBuilder.Invoke(vm, waitSemaphore);
                    if (fragment == null)
                    {
                        return;
                    }

                    ShowDialogFragment(fragment, showAsPopup);
                });
                return;
            }

            throw new NotImplementedException("Unable to show ViewModel: " + vm.ToString());
        }

        /// <summary>
        /// Maps a view-model type to a factory that returns a fragment for the main container, or
        /// null when the factory shows its own UI.
        /// </summary>
        class ViewBuilders : Dictionary<Type, Func<IVM, AndroidX.Fragment.App.Fragment>> { }

        /// <summary>
        /// Same rule as CreateDialogBuilders: overrides must call this base first. Each of the four
        /// entries here shows a snackbar or toast and returns null.
        /// </summary>
        protected virtual void CreateViewBuilders()
        {
            _viewBuilders = new ViewBuilders();

            AddView<AccountErrorMessageVM>((vm) =>
            {
                ShowAccountErrorMessageVM(vm);
                return null;
            });


            AddView<SyncMessageVM>((vm) =>
            {
                ShowSyncMessageVM(vm);
                return null;
            });

            AddView<SyncErrorMessageVM>((vm) =>
            {
                ShowSyncErrorMessageVM(vm);
                return null;
            });

            AddView<PremiumLicenseGrantedMessageVM>((vm) =>
            {
                ShowPremiumLicenseGranted(vm);
                return null;
            });

        }

        /// <summary>
        /// Dictionary.Add again rejects a second registration for the same view-model type.
        /// </summary>
        protected void AddView<TViewModel>(Func<TViewModel, AndroidX.Fragment.App.Fragment> createView)
            where TViewModel : class, IVM
        {
            _viewBuilders.Add(typeof(TViewModel), (vm) =>
            {
                var fragmentVM = (TViewModel)vm;
                return createView(fragmentVM);
            });
        }

        private void ShowAccountErrorMessageVM(AccountErrorMessageVM accountErrorMessageVM)
        {
            // The indefinite snackbar stays on screen until dismissed; tapping its repair action
            // calls OnRepairCommand.
            Snackbar.Make(_mainActivity.RootView, accountErrorMessageVM.Message, BaseTransientBottomBar.LengthIndefinite)
                .SetAction(AccountErrorMessageVM.ButtonRepairText, (view) =>
                {
                    accountErrorMessageVM.OnRepairCommand();
                }).Show();
        }

        private void ShowSyncErrorMessageVM(SyncErrorMessageVM syncErrorMessageVM)
        {
            // A long snackbar that times out on its own; its view action calls OnViewCommand.
            Snackbar.Make(_mainActivity.RootView, syncErrorMessageVM.Message, BaseTransientBottomBar.LengthLong)
                .SetAction(SyncErrorMessageVM.ButtonViewText, (view) =>
                {
                    syncErrorMessageVM.OnViewCommand();
                }).Show();
        }

        private void ShowSyncMessageVM(SyncMessageVM syncMessageVM)
        {
            // Plain toasts carry no action, so the view model supplies only the text.
            Toast.MakeText(_mainActivity, syncMessageVM.Message, ToastLength.Short).Show();
        }

        private void ShowPremiumLicenseGranted(PremiumLicenseGrantedMessageVM premiumLicenseGrantedVM)
        {
            Toast.MakeText(_mainActivity, premiumLicenseGrantedVM.Message, ToastLength.Long).Show();
        }
    }
}
