/*
 * Maps view models to Android UI. Each view model passed to Show or ShowAndWait is matched by type
 * and becomes a dialog fragment, a view fragment, a popup menu, a snackbar or a toast on
 * MainActivity.Instance. Dialog view models all go through ShowDialog, which builds the fragment
 * on the GUI thread and hands it to MainActivity.ShowDialogFragment with a fullscreen flag.
 * ShowAndWait adds a semaphore with count zero, which most dialog fragments receive, and awaits it
 * until it is released. Non-dialog view models go through Show, which sends messages and menus to
 * private helpers and turns the remaining types into view fragments. Popup menus are anchored to
 * whatever MainActivity.Instance.LastAnchor holds when the GUI-thread work runs.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.View.Menu;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using Google.Android.Material.Snackbar;
using XCalendarApp.Common.Azure.Analytics;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Platform;
using XCalendarApp.Common.Properties;
using XCalendarApp.Common.Responsiveness;
using XCalendarApp.Native.Droid.Dialogs;
using XCalendarApp.Native.Droid.Dialogs.Accounts;
using XCalendarApp.Native.Droid.Dialogs.Debug;
using XCalendarApp.Native.Droid.Dialogs.Info;
using XCalendarApp.Native.Droid.Dialogs.Messages;
using XCalendarApp.Native.Droid.Dialogs.Settings;
using XCalendarApp.Native.Droid.Dialogs.Startup;
using XCalendarApp.Native.Droid.Dialogs.Sync;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.AppointmentView;
using XCalendarApp.Native.Droid.Views.BirthdayView;
using XCalendarApp.Native.Droid.Views.Dialog;
using XCalendarApp.Native.Droid.Views.Dialogs.Accounts;
using XCalendarApp.Native.Droid.Views.DayView;
using XCalendarApp.Native.Droid.Views.InvitesView;
using XCalendarApp.Native.Droid.Views.ListV;
using XCalendarApp.Native.Droid.Views.Main;
using XCalendarApp.Native.Droid.Views.MonthView;
using XCalendarApp.Native.Droid.Views.SearchView;
using XCalendarApp.Native.Droid.Views.WeekView;
using XCalendarApp.Native.Droid.Views.YearView;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.DayView;
using XCalendarApp.Native.ViewModels.Dialogs.Accounts;
using XCalendarApp.Native.ViewModels.Dialogs.Debug;
using XCalendarApp.Native.ViewModels.Dialogs.Info;
using XCalendarApp.Native.ViewModels.Dialogs.Messages;
using XCalendarApp.Native.ViewModels.Dialogs.Settings;
using XCalendarApp.Native.ViewModels.Dialogs.Startup;
using XCalendarApp.Native.ViewModels.Dialogs.Sync;
using XCalendarApp.Native.ViewModels.InvitesView;
using XCalendarApp.Native.ViewModels.ListView;
using XCalendarApp.Native.ViewModels.Main;
using XCalendarApp.Native.ViewModels.Messages;
using XCalendarApp.Native.ViewModels.MonthView;
using XCalendarApp.Native.ViewModels.Views.MonthView.MonthDayPopup;
using XCalendarApp.Native.ViewModels.SearchView;
using XCalendarApp.Native.ViewModels.Views;
using XCalendarApp.Native.ViewModels.Views.AppointmentView;
using XCalendarApp.Native.ViewModels.Views.BirthdayView;
using XCalendarApp.Native.ViewModels.Views.DayViewDragAndDrop;
using XCalendarApp.Native.ViewModels.Views.MonthViewDragAndDrop;
using XCalendarApp.Native.ViewModels.Views.YearView;
using XCalendarApp.Native.ViewModels.WeekView;
using XCalendarApp.Native.XGui;
using XCalendarApp.Native.XGui.Common;
using IXNavigationManager = XCalendarApp.Native.XGui.IXNavigationManager;
using XCalendarApp.Native.ViewModels.Views.WeekViewDragAndDrop;
using PopupMenu = AndroidX.AppCompat.Widget.PopupMenu;
using WeeksVM2 = XCalendarApp.Native.ViewModels.Views.WeekView2.WeeksVM;
using WeekViewFragment2 = XCalendarApp.Native.Droid.Views.WeekView2.WeekViewFragment;

namespace XCalendarApp.Native.Droid
{
    /// <summary>
    /// Shows a dialog or a view to the user
    /// </summary>
    public class XNavigationManager : IXNavigationManager
    {
        /// <summary>
        /// Singleton instance
        /// </summary>
        public static XNavigationManager Instance
        {
            // Resolves the registered IXNavigationManager through XDependencyService on every
            // access and casts it; if something other than an XNavigationManager is registered,
            // the cast throws InvalidCastException.
            get => (XNavigationManager)XDependencyService.Get<IXNavigationManager>();
        }

        /// <summary>
        /// Closes the current showing dialog
        /// </summary>
        public void CloseDialog()
        {
            // Closing is left to MainActivity.Instance; this class has no fields of its own, so
            // which dialog is current is known only there.
            MainActivity.Instance.CloseDialogFrament();
        }

        /// <summary>
        /// Closes all open dialogs
        /// </summary>
        public void CloseAllDialogs()
        {
            // Also delegated to MainActivity, for the same reason: dialog state is not kept in
            // this class.
            MainActivity.Instance.CloseAllDialogs();
        }


        /// <summary>
        /// Shows the dialog and wait for it to be closed
        /// </summary>
        public async Task ShowAndWait(IDialogVM vm)
        {
            // The semaphore starts at count zero, so WaitAsync below cannot complete until some
            // code calls Release once; the using block disposes it after that wait finishes.
            using(var waitSemaphore = new SemaphoreSlim(0))
            {
                // ShowDialog only queues work on the GUI thread and returns, so the dialog may not
                // exist yet when the wait begins. The semaphore is either passed into the fragment
                // constructors or released directly by ShowDialog in its early-return branches.
                ShowDialog(vm, waitSemaphore);
                // Awaiting asynchronously keeps the caller's thread free; the task completes only
                // when Release is called on this semaphore.
                await waitSemaphore.WaitAsync();
            }
        }

        /// <summary>
        /// Shows a dialog.
        /// </summary>
        private void ShowDialog(IDialogVM vm, SemaphoreSlim waitSemaphore)
        {
            // Analytics are recorded before the GUI work is queued, so a view model is tracked
            // even when a later branch returns early or throws.
            VMExtensions.AnalyticsTrackView((IVM)vm);

            // Everything inside this lambda runs on the GUI thread, because Android views and
            // fragment transactions must be touched from the main thread.
            ApplicationResponsiveness.RunAsyncOnGuiThreadNoWait(async () =>
            {
                // Any exception from the branches below is caught here and sent to the fatal error
                // handler instead of reaching the caller of Show or ShowAndWait. This includes the
                // ArgumentException and NotImplementedException that the branches throw on
                // purpose.
                try
                {
                    // Stays null unless one of the type checks below sets it; a null at the end
                    // means no branch matched and none returned.
                    DialogFragment? dialogFragment = null;
                    // Passed to MainActivity.ShowDialogFragment. It is false by default and true
                    // for some pickers. For several larger dialogs it is true only when
                    // DeviceInfo.FormFactor is Phone, so on other form factors they open as a
                    // normal dialog.
                    bool fullscreen = false;

                    // The checks below are separate if statements, not else-if. A view model
                    // matching more than one type would end with the fragment and fullscreen value
                    // of the last matching branch; only the branches that return stop the chain
                    // early.
                    if (vm is AccountSettingsDialogVM accountSettingsDialogVM)
                    {
                        dialogFragment = new AccountSettingsDialogFragment(accountSettingsDialogVM, waitSemaphore);
                    }

                    if (vm is ChooseAccountDialogVM chooseAccountDialogVM)
                    {
                        dialogFragment = new ChooseAccountDialogFragment(chooseAccountDialogVM, waitSemaphore);
                        // The secure OAuth manager, which the OAuthSecure branch below shows, is
                        // warmed up when the account chooser opens, ahead of the user picking an
                        // account.
                        ConnectOAuthSecureAccountDialogManager.Instance.Warmup();
                    }

                    if (vm is ConnectOAuthAccountDialogVM connectOAuthAccountDialogVM)
                    {
                        // OAuthSecure accounts bypass the fragment path: the dialog manager shows
                        // them itself, and the method returns before ShowDialogFragment.
                        if (connectOAuthAccountDialogVM.OAuthSecure)
                        {
                            // That manager takes no semaphore. Show passes null and goes through,
                            // while ShowAndWait hits this throw, which the catch below turns into
                            // a fatal error.
                            if (waitSemaphore != null)
                                throw new ArgumentException("Wait not supported for ConnectOAuthSecureAccountDialogManager");

                            ConnectOAuthSecureAccountDialogManager.Instance.Show(connectOAuthAccountDialogVM);
                            return;
                        }
                        else
                        {
                            dialogFragment = new ConnectOAuthAccountDialogFragment(connectOAuthAccountDialogVM, waitSemaphore);
                        }
                    }

                    if (vm is ConnectOAuthWaitingDialogVM connectOAuthWaitingDialogVM)
                    {
                        dialogFragment = new ConnectOAuthWaitingDialogFragment(connectOAuthWaitingDialogVM, waitSemaphore);
                    }

                    if (vm is ConnectExchangeAccountDialogVM connectExchangeAccountDialogVM)
                    {
                        dialogFragment = new ConnectExchangeAccountDialogFragment(connectExchangeAccountDialogVM, waitSemaphore);
                    }

                    if (vm is ConnectCaldavAccountDialogVM connectCaldavAccountDialogVM)
                    {
                        dialogFragment = new ConnectCaldavAccountDialogFragment(connectCaldavAccountDialogVM, waitSemaphore);
                    }

                    if (vm is ConnectWebCalAccountDialogVM connectWebCalAccountDialogVM)
                    {
                        dialogFragment = new ConnectWebCalAccountDialogFragment(connectWebCalAccountDialogVM, waitSemaphore);
                    }

                    if (vm is SetupAccountDialogVM setupAccountDialogVM)
                    {
                        dialogFragment = new SetupAccountDialogFragment(setupAccountDialogVM, waitSemaphore);
                    }

                    if (vm is AccountAddedDialogVM accountAddedDialogVM)
                    {
                        dialogFragment = new AccountAddedDialogFragment(accountAddedDialogVM, waitSemaphore);
                    }

                    if (vm is InfoDialogVM infoDialogVM)
                    {
                        dialogFragment = new InfoDialogFragment(infoDialogVM, waitSemaphore);
                        // Example: on a phone FormFactor is Phone and fullscreen becomes true; on
                        // any other form factor it stays false for this dialog.
                        fullscreen = DeviceInfo.FormFactor == FormFactorType.Phone;
                    }

                    if (vm is AboutDialogVM aboutDialogVM)
                    {
                        dialogFragment = new AboutDialogFragment(aboutDialogVM, waitSemaphore);
                        fullscreen = DeviceInfo.FormFactor == FormFactorType.Phone;
                    }

                    if (vm is ContactUsDialogVM contactUsDialogVM)
                    {
                        dialogFragment = new ContactDialogFragment(contactUsDialogVM, waitSemaphore);
                        fullscreen = DeviceInfo.FormFactor == FormFactorType.Phone;
                    }

                    if (vm is DebugSettingsDialogVM debugSettingsDialogVM)
                    {
                        dialogFragment = new DebugSettingsDialogFragment(debugSettingsDialogVM, waitSemaphore);
                        fullscreen = DeviceInfo.FormFactor == FormFactorType.Phone;
                    }

                    if (vm is TestColorsDialogVM testColorsDialogVM)
                    {
                        dialogFragment = new TestColorsDialogFragment(testColorsDialogVM, waitSemaphore);
                        fullscreen = DeviceInfo.FormFactor == FormFactorType.Phone;
                    }

                    if (vm is OptionsSettingsDialogVM optionsSettingsDialogVM)
                    {
                        dialogFragment = new OptionsSettingsDialogFragment(optionsSettingsDialogVM, waitSemaphore);
                    }

                    if (vm is ViewOptionsSettingsDialogVM viewOptionsSettingsDialogVM)
                    {
                        dialogFragment = new ViewOptionsSettingsDialogFragment(viewOptionsSettingsDialogVM, waitSemaphore);
                    }

                    if (vm is SelectWeekViewTypeDialogVM selectWeekViewTypeDialogVM)
                    {
                        dialogFragment = new SelectWeekViewTypeDialogFragment(selectWeekViewTypeDialogVM, waitSemaphore);
                    }

                    if (vm is SyncOptionsSettingsDialogVM syncOptionsSettingsDialogVM)
                    {
                        dialogFragment = new SyncOptionsSettingsDialogFragment(syncOptionsSettingsDialogVM, waitSemaphore);
                    }

                    if (vm is SecurityOptionsSettingsDialogVM securityOptionsSettingsDialogVM)
                    {
                        dialogFragment = new SecurityOptionsSettingsDialogFragment(securityOptionsSettingsDialogVM, waitSemaphore);
                    }

                    if (vm is TimeZoneOptionsSettingsDialogVM timeZoneOptionsSettingsDialogVM)
                    {
                        dialogFragment = new TimeZoneOptionsSettingsDialogFragment(timeZoneOptionsSettingsDialogVM, waitSemaphore);
                    }

                    if (vm is AppointmentOptionsSettingsDialogVM appointmentOptionsSettingsDialogVM)
                    {
                        dialogFragment = new AppointmentOptionsSettingsDialogFragment(appointmentOptionsSettingsDialogVM, waitSemaphore);
                    }

                    if (vm is ThemeSettingsDialogVM themeSettingsDialogVM)
                    {
                        dialogFragment = new ThemeSettingsDialogFragment(themeSettingsDialogVM, waitSemaphore);
                    }

                    if (vm is SelectThemeDialogVM selectThemeDialogVM)
                    {
                        dialogFragment = new SelectThemeDialogFragment(selectThemeDialogVM, waitSemaphore);
                    }

                    if (vm is RemindersSettingsDialogVM remindersSettingsDialogVM)
                    {
                        dialogFragment = new RemindersSettingsDialogFragment(remindersSettingsDialogVM, waitSemaphore);
                    }

                    if (vm is ColorSettingsDialogVM colorSettingsDialogVM)
                    {
                        dialogFragment = new ColorSettingsDialogFragment(colorSettingsDialogVM, waitSemaphore);
                    }

                    if (vm is WidgetSettingsDialogVM widgetSettingsDialogVM)
                    {
                        // If the widget settings dialog is already on top, a second copy is not
                        // stacked on it. The method returns without showing anything, and the
                        // semaphore is released so a waiting caller continues.
                        if(MainActivity.Instance.GetCurrentDialogFragment() is WidgetSettingsDialogFragment)
                        {
                            //The widgetSettingsDialogVM is already visible
                            waitSemaphore?.Release();
                            return;
                        }
                        else
                        {
                            // Reached when the current dialog is not a widget settings dialog; an
                            // older copy deeper in the stack does not prevent a new one, since
                            // only the top fragment is checked.
                            dialogFragment = new WidgetSettingsDialogFragment(widgetSettingsDialogVM, waitSemaphore);
                        }
                    }

                    if (vm is SelectWidgetThemeDialogVM selectWidgetThemeDialogVM)
                    {
                        dialogFragment = new SelectWidgetThemeDialogFragment(selectWidgetThemeDialogVM, waitSemaphore);
                    }

                    if (vm is EmojiSettingsDialogVM emojiSettingsDialogVM)
                    {
                        dialogFragment = new EmojiSettingsDialogFragment(emojiSettingsDialogVM, waitSemaphore);
                    }

                    if (vm is SelectEmojiDialogVM selectEmojiDialogVM)
                    {
                        dialogFragment = new SelectEmojiDialogFragment(selectEmojiDialogVM, waitSemaphore);
                    }

                    if (vm is SyncResultsDialogVM syncResultsDialogVM)
                    {
                        dialogFragment = new SyncResultsDialogFragment(syncResultsDialogVM, waitSemaphore);
                    }

                    if (vm is SyncErrorDetailsDialogVM syncErrorDetailsDialogVM)
                    {
                        dialogFragment = new SyncErrorDetailsDialogFragment(syncErrorDetailsDialogVM, waitSemaphore);
                    }

                    if (vm is ApplicationMessagesDialogVM applicationMessagesDialogVM)
                    {
                        dialogFragment = new ApplicationMessagesDialogFragment(applicationMessagesDialogVM, waitSemaphore);
                    }

                    if (vm is ApplicationMessageDetailsDialogVM applicationMessageDetailsDialogVM)
                    {
                        dialogFragment = new ApplicationMessageDetailsDialogFragment(applicationMessageDetailsDialogVM, waitSemaphore);
                    }

                    if (vm is ViewLogfileVM viewLogfileVM)
                    {
                        dialogFragment = new ViewLogfileDialogFragment(viewLogfileVM, waitSemaphore);
                        fullscreen = DeviceInfo.FormFactor == FormFactorType.Phone;
                    }

                    if (vm is DebugAppointmentDialogVM debugAppointmentDialogVM)
                    {
                        dialogFragment = new DebugAppointmentDialogFragment(debugAppointmentDialogVM, waitSemaphore);
                        fullscreen = DeviceInfo.FormFactor == FormFactorType.Phone;
                    }

                    if (vm is AppointmentColorPickerVM appointmentColorPickerVM)
                    {
                        // This fragment is built without the semaphore, and fullscreen is true on
                        // every form factor.
                        dialogFragment = new AppointmentColorPickerDialogFragment(appointmentColorPickerVM);
                        fullscreen = true;
                    }

                    if (vm is MonthDayPopupVM monthDayPopupVM)
                    {
                        // Like the color picker, this fragment is built without the semaphore and
                        // is always fullscreen.
                        dialogFragment = new MonthDayPopupDialogFragment(monthDayPopupVM);
                        fullscreen = true;
                    }

                    if (vm is SelectTimeZoneDialogVM selectTimeZoneDialogVM)
                    {
                        dialogFragment = new SelectTimeZoneDialogFragment(selectTimeZoneDialogVM, waitSemaphore);
                        // Fullscreen regardless of form factor, unlike the settings dialogs above
                        // that depend on Phone.
                        fullscreen = true;
                    }

                    if (vm is FirstStartupDialogVM firstStartupDialogVM)
                    {
                        dialogFragment = new FirstStartupDialogFragment(firstStartupDialogVM, waitSemaphore);
                        fullscreen = DeviceInfo.FormFactor == FormFactorType.Phone;
                    }

                    if (vm is ReviewAppDialogVM reviewAppDialogVM)
                    {
                        // Built without the semaphore and always fullscreen.
                        dialogFragment = new ReviewAppDialogFragment(reviewAppDialogVM);
                        fullscreen = true;
                    }

                    if (vm is NewFeaturesDialogVM newFeaturesDialogVM)
                    {
                        // Awaited inside the GUI lambda, so the semaphore below is released only
                        // after the view model's Show task completes.
                        await newFeaturesDialogVM.Show(); //This dialog is a native dialog (it's hard to show a system dialog as a fragment)
                        // Null-conditional because Show passes no semaphore; with ShowAndWait,
                        // this Release is what lets the caller continue.
                        waitSemaphore?.Release();
                        // Returning here skips ShowDialogFragment, since no fragment was created.
                        return;
                    }

                    if (vm is PurchasePremiumDialogVM purchasePremiumDialogVM)
                    {
                        dialogFragment = new PurchasePremiumDialogFragment(purchasePremiumDialogVM, waitSemaphore);
                        fullscreen = DeviceInfo.FormFactor == FormFactorType.Phone;
                    }

                    if (vm is BirthdayVM birthdayDialogVM)
                    {
                        dialogFragment = new BirthdayDialogFragment(birthdayDialogVM, waitSemaphore);
                        fullscreen = DeviceInfo.FormFactor == FormFactorType.Phone;
                    }

                    if (vm is AppointmentVM appointmentDialogVM)
                    {
                        dialogFragment = new AppointmentDialogFragment(appointmentDialogVM, waitSemaphore);
                        fullscreen = DeviceInfo.FormFactor == FormFactorType.Phone;
                    }

                    if (vm is FavoriteEmojiPickerVM favoriteEmojiPickerVM)
                    {
                        // The emoji picker is shown through its own back-stack transaction. The
                        // method returns without calling ShowDialogFragment, and the semaphore is
                        // not passed on.
                        ShowFavoriteEmojiPickerVM(favoriteEmojiPickerVM);
                        return;
                    }

                    // Null here means no branch matched and none returned. The exception goes to
                    // the catch below, so an unsupported dialog view model ends in the fatal
                    // handler rather than as an exception at the call site.
                    if (dialogFragment == null)
                    {
                        throw new NotImplementedException("Unable to show ViewModel: " + vm);
                    }

                    // MainActivity receives the fragment and the fullscreen flag chosen by the
                    // last matching branch.
                    MainActivity.Instance.ShowDialogFragment(dialogFragment, fullscreen);
                }
                catch(Exception ex)
                {
                    // Errors here never reach the caller, since ShowDialog does not await this
                    // lambda; this handler is the only place they are reported.
                    GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                }
            });
        }

        /// <summary>
        /// Show a view or a dialog
        /// </summary>
        public void Show(IVM vm)
        {
            // Dialog view models are routed to ShowDialog without a semaphore and return here,
            // before the AnalyticsTrackView call below. ShowDialog tracks them itself, so each
            // view model is tracked once.
            if (vm is IDialogVM dialogVM)
            {
                ShowDialog(dialogVM, null);
                return;
            }

            // Every non-dialog view model is tracked here, whether it turns out to be a message, a
            // menu or a view.
            VMExtensions.AnalyticsTrackView(vm);

            // Messages and menus are handled by private helpers that queue GUI-thread work and
            // return at once; they never reach the view fragment code.
            if (vm is SyncMessageVM syncMessageVM)
            {
                ShowSyncMessageVM(syncMessageVM);
                return;
            }

            if (vm is SyncErrorMessageVM syncErrorMessageVM)
            {
                ShowSyncErrorMessageVM(syncErrorMessageVM);
                return;
            }

            if (vm is AccountErrorMessageVM syncAccountErrorMessageVM)
            {
                ShowAccountErrorMessageVM(syncAccountErrorMessageVM);
                return;
            }

            if (vm is AskAppointmentRecurrenceTypeVM askAppointmentRecurrenceTypeVM)
            {
                ShowAskAppointmentRecurrenceTypeVM(askAppointmentRecurrenceTypeVM);
                return;
            }

            if (vm is LocationVM locationVM)
            {
                ShowLocationVM(locationVM);
                return;
            }

            if (vm is FilterVM filterVM)
            {
                ShowFilterVM(filterVM);
                return;
            }

            if (vm is DragAndDropOptionPickerVM dragAndDropOptionPickerVM)
            {
                ShowDragAndDropOptionPickerVM(dragAndDropOptionPickerVM);
                return;
            }

            if (vm is PremiumLicenseGrantedMessageVM premiumLicenseGrantedMessageVM)
            {
                ShowPremiumLicenseGranted(premiumLicenseGrantedMessageVM);
                return;
            }

            //The rest is views

            AndroidX.Fragment.App.Fragment? view = null;

            // Unlike the dialog path, this part runs on the calling thread and is not wrapped in a
            // GUI-thread call, so fragments are constructed on whatever thread called Show.
            if (vm is MonthsVM monthsVM)
            {
                view = new MonthViewFragment(monthsVM);
            }

            if (vm is WeeksVM weekVM)
            {
                view = new WeekViewFragment(weekVM);
            }

            // WeeksVM and WeeksVM2 are different types from separate namespaces, each mapped to
            // its own week view fragment; as with the dialog checks, a later matching if would
            // overwrite view.
            if (vm is WeeksVM2 weekVM2)
            {
                view = new WeekViewFragment2(weekVM2);
            }

            if (vm is DaysVM dayVM)
            {
                view = new DayViewFragment(dayVM);
            }

            if (vm is ListVM listVM)
            {
                view = new ListViewFragment(listVM);
            }

            if (vm is YearsVM yearsVM)
            {
                view = new YearViewFragment(yearsVM);
            }

            if (vm is SearchVM searchViewVM)
            {
                view = new SearchViewFragment(searchViewVM);
            }

            if (vm is InvitesVM invitesVM)
            {
                view = new InvitesViewFragment(invitesVM);
            }

            // Unlike in ShowDialog, this NotImplementedException is thrown straight to the caller
            // of Show, since this code is not inside a try block.
            if (view == null)
            {
                // Failed to find a View.
                throw new NotImplementedException("Unable to show ViewModel: " + vm);
            }

            // The chosen fragment is handed to MainActivity; this class keeps no reference to it.
            MainActivity.Instance.ShowViewFragment(view);
        }

        /// <summary>
        /// Show FilterVM
        /// </summary>
        private void ShowFilterVM(FilterVM filterVM)
        {
            ApplicationResponsiveness.RunAsyncOnGuiThreadNoWait(() =>
            {
                // The filter fragment is shown directly through the support FragmentManager
                // instead of MainActivity.ShowDialogFragment.
                var menu = new FilterDialogFragment(filterVM);
                // A fresh GUID serves as both the back stack name and the fragment tag, so every
                // call adds a distinct entry and its tag never matches an earlier filter dialog.
                string id = System.Guid.NewGuid().ToString();
                var fragmentTx = MainActivity.Instance.SupportFragmentManager.BeginTransaction();
                // Adding the transaction to the back stack lets the Back button pop it;
                // DialogFragment.Show with a transaction commits that transaction, so no separate
                // Commit call is needed.
                fragmentTx.AddToBackStack(id);
                menu.Show(fragmentTx, id);
            });
        }

        /// <summary>
        /// Show FavoriteEmojiPickerVM
        /// </summary>
        private void ShowFavoriteEmojiPickerVM(FavoriteEmojiPickerVM vm)
        {
            ApplicationResponsiveness.RunAsyncOnGuiThreadNoWait(() =>
            {
                // Same pattern as ShowFilterVM: a unique GUID tag, a back stack entry, and Show
                // committing the transaction.
                var menu = new FavoriteEmojiPickerDialogFragment(vm);
                string id = System.Guid.NewGuid().ToString();
                var fragmentTx = MainActivity.Instance.SupportFragmentManager.BeginTransaction();
                fragmentTx.AddToBackStack(id);
                menu.Show(fragmentTx, id);
            });
        }

        /// <summary>
        /// Show DragAndDropOptionPickerVM
        /// </summary>
        private static void ShowDragAndDropOptionPickerVM(DragAndDropOptionPickerVM vm)
        {
            ApplicationResponsiveness.RunAsyncOnGuiThreadNoWait(() =>
            {
                // LastAnchor is read when this lambda runs on the GUI thread, not when Show was
                // called, so the popup appears beside whatever view was stored there most
                // recently.
                var popup = new PopupMenu(MainActivity.Instance, MainActivity.Instance.LastAnchor);
                // The menu is expected to hold eight items: copy, three copy suggestions, move and
                // three move suggestions, each looked up by its id below.
                popup.Inflate(Resource.Menu.menucopymoveappointment);

                var menuItemCopy = popup.Menu.FindItem(Resource.Id.menucopymoveappointment_copy);
                var menuItemCopy1 = popup.Menu.FindItem(Resource.Id.menucopymoveappointment_copy1);
                var menuItemCopy2 = popup.Menu.FindItem(Resource.Id.menucopymoveappointment_copy2);
                var menuItemCopy3 = popup.Menu.FindItem(Resource.Id.menucopymoveappointment_copy3);
                var menuItemMove = popup.Menu.FindItem(Resource.Id.menucopymoveappointment_move);
                var menuItemMove1 = popup.Menu.FindItem(Resource.Id.menucopymoveappointment_move1);
                var menuItemMove2 = popup.Menu.FindItem(Resource.Id.menucopymoveappointment_move2);
                var menuItemMove3 = popup.Menu.FindItem(Resource.Id.menucopymoveappointment_move3);

                // Visibility is set per item from the view model. For example, when only one copy
                // suggestion applies, the view model can keep copy1 visible and hide copy2 and
                // copy3.
                menuItemCopy.SetVisible(vm.CopyButtonVisibility);
                menuItemCopy1.SetVisible(vm.CopyButton1Visibility);
                menuItemCopy2.SetVisible(vm.CopyButton2Visibility);
                menuItemCopy3.SetVisible(vm.CopyButton3Visibility);
                menuItemMove.SetVisible(vm.MoveButtonVisibility);
                menuItemMove1.SetVisible(vm.MoveButton1Visibility);
                menuItemMove2.SetVisible(vm.MoveButton2Visibility);
                menuItemMove3.SetVisible(vm.MoveButton3Visibility);

                // Titles are set on every item, including hidden ones, where the title simply is
                // not seen.
                menuItemCopy.SetTitle(vm.CopyText);
                menuItemCopy1.SetTitle(vm.CopySuggestion1);
                menuItemCopy2.SetTitle(vm.CopySuggestion2);
                menuItemCopy3.SetTitle(vm.CopySuggestion3);
                menuItemMove.SetTitle(vm.MoveText);
                menuItemMove1.SetTitle(vm.MoveSuggestion1);
                menuItemMove2.SetTitle(vm.MoveSuggestion2);
                menuItemMove3.SetTitle(vm.MoveSuggestion3);

                // Each item id maps to exactly one view model command; any other id falls through
                // the switch with no action.
                popup.MenuItemClick += (sender, menuItem) =>
                {
                    try
                    {
                        switch (menuItem.Item.ItemId)
                        {
                            case Resource.Id.menucopymoveappointment_copy:
                                vm.OnButtonCopyCommand();
                                break;
                            case Resource.Id.menucopymoveappointment_copy1:
                                vm.OnButtonCopy1Command();
                                break;
                            case Resource.Id.menucopymoveappointment_copy2:
                                vm.OnButtonCopy2Command();
                                break;
                            case Resource.Id.menucopymoveappointment_copy3:
                                vm.OnButtonCopy3Command();
                                break;
                            case Resource.Id.menucopymoveappointment_move:
                                vm.OnButtonMoveCommand();
                                break;
                            case Resource.Id.menucopymoveappointment_move1:
                                vm.OnButtonMove1Command();
                                break;
                            case Resource.Id.menucopymoveappointment_move2:
                                vm.OnButtonMove2Command();
                                break;
                            case Resource.Id.menucopymoveappointment_move3:
                                vm.OnButtonMove3Command();
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing command is reported as fatal instead of propagating out of the
                        // Android click callback.
                        GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                    }
                };

                // MenuPopupHelper is built over the popup's menu and anchor so that
                // SetForceShowIcon can display item icons. The cast requires popup.Menu to be a
                // MenuBuilder and throws InvalidCastException otherwise.
                var menuHelper = new MenuPopupHelper(MainActivity.Instance, (MenuBuilder)popup.Menu, MainActivity.Instance.LastAnchor);
                menuHelper.SetForceShowIcon(true);
                // OnButtonCancelCommand runs whenever the helper reports that the popup was
                // dismissed.
                menuHelper.SetOnDismissListener(new DismissListenerAction(() =>
                {
                    vm.OnButtonCancelCommand();
                }));
                // The helper, not popup, is shown; popup supplies the menu built above and the
                // MenuItemClick handler attached to it.
                menuHelper.Show();
            });
        }

        /// <summary>
        /// Show AskAppointmentRecurrenceTypeVM
        /// </summary>
        private static void ShowAskAppointmentRecurrenceTypeVM(AskAppointmentRecurrenceTypeVM askAppointmentRecurrenceTypeVM)
        {
            ApplicationResponsiveness.RunAsyncOnGuiThreadNoWait(() =>
            {
                var popup = new PopupMenu(MainActivity.Instance, MainActivity.Instance.LastAnchor);
                // This menu offers an occurrence item and a series item. Unlike the copy/move
                // menu, no items are hidden or retitled and no dismiss listener is set, so closing
                // it without a choice calls neither command.
                popup.Inflate(Resource.Menu.menuopenappointment);

                popup.MenuItemClick += (sender, menuItem) =>
                {
                    try
                    {
                        switch (menuItem.Item.ItemId)
                        {
                            case Resource.Id.menuopenappointment_occurrence:
                                askAppointmentRecurrenceTypeVM.OnOpenOccurrenceCommand();
                                break;
                            case Resource.Id.menuopenappointment_series:
                                askAppointmentRecurrenceTypeVM.OnOpenSeriesCommand();
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                    }
                };

                // Shown through MenuPopupHelper with forced icons, the same way as the copy/move
                // popup.
                var menuHelper = new MenuPopupHelper(MainActivity.Instance, (MenuBuilder)popup.Menu, MainActivity.Instance.LastAnchor);
                menuHelper.SetForceShowIcon(true);
                menuHelper.Show();
            });
        }

        /// <summary>
        /// Show LocationVM
        /// </summary>
        private static void ShowLocationVM(LocationVM locationVM)
        {
            ApplicationResponsiveness.RunAsyncOnGuiThreadNoWait(() =>
            {
                var popup = new PopupMenu(MainActivity.Instance, MainActivity.Instance.LastAnchor);
                // Two entries: navigate to the location, or show it on a map; each click calls the
                // matching LocationVM command.
                popup.Inflate(Resource.Menu.menulocation);

                popup.MenuItemClick += (sender, menuItem) =>
                {
                    try
                    {
                        switch (menuItem.Item.ItemId)
                        {
                            case Resource.Id.menulocation_navigateto:
                                locationVM.OnNavigateToCommand();
                                break;
                            case Resource.Id.menulocation_showOnOpenStreetMap:
                                locationVM.OnShowOnMapCommand();
                                break;
                        }
                    }
                    catch(Exception ex)
                    {
                        GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                    }
                };

                var menuHelper = new MenuPopupHelper(MainActivity.Instance, (MenuBuilder)popup.Menu, MainActivity.Instance.LastAnchor);
                menuHelper.SetForceShowIcon(true);
                menuHelper.Show();
            });
        }


        /// <summary>
        /// Show AccountErrorMessageVM
        /// </summary>
        private static void ShowAccountErrorMessageVM(AccountErrorMessageVM accountErrorMessageVM)
        {
            ApplicationResponsiveness.RunAsyncOnGuiThreadNoWait(() =>
            {
                // Snackbar.Make uses MainActivity.Instance.MainFrameLayout to find a parent.
                // LengthIndefinite keeps the snackbar on screen until it is dismissed or its
                // repair action is tapped, unlike the sync error snackbar below.
                var snackbar = Snackbar
                    .Make(MainActivity.Instance.MainFrameLayout, accountErrorMessageVM.Message, Snackbar.LengthIndefinite)
                    .SetAction(AccountErrorMessageVM.ButtonRepairText, (view) =>
                   {
                       accountErrorMessageVM.OnRepairCommand();
                   });
                snackbar.Show();
            });
        }

        /// <summary>
        /// Show SyncErrorMessageVM
        /// </summary>
        private static void ShowSyncErrorMessageVM(SyncErrorMessageVM syncErrorMessageVM)
        {
            ApplicationResponsiveness.RunAsyncOnGuiThreadNoWait(() =>
            {
                // LengthLong hides this message after a while; the View action lets the user open
                // the details through OnViewCommand before that.
                var snackbar = Snackbar
                    .Make(MainActivity.Instance.MainFrameLayout, syncErrorMessageVM.Message, Snackbar.LengthLong)
                    .SetAction(SyncErrorMessageVM.ButtonViewText, (view) =>
                  {
                      syncErrorMessageVM.OnViewCommand();
                  });
                snackbar.Show();
            });
        }

        /// <summary>
        /// Show PremiumLicenseGrantedMessageVM
        /// </summary>
        private void ShowPremiumLicenseGranted(PremiumLicenseGrantedMessageVM premiumLicenseGrantedVM)
        {
            ApplicationResponsiveness.RunAsyncOnGuiThreadNoWait(() =>
            {
                // This toast uses ToastLength.Long, while sync messages below use Short; neither
                // kind of toast offers an action.
                Toast.MakeText(MainActivity.Instance, premiumLicenseGrantedVM.Message, ToastLength.Long).Show();
            });
        }

        /// <summary>
        /// Show SyncMessageVM
        /// </summary>
        private static void ShowSyncMessageVM(SyncMessageVM syncMessageVM)
        {
            ApplicationResponsiveness.RunAsyncOnGuiThreadNoWait(() =>
            {
                // The message text is read from the view model when this lambda runs on the GUI
                // thread, not when Show was called.
                Toast.MakeText(MainActivity.Instance, syncMessageVM.Message, ToastLength.Short).Show();
            });
        }
    }
}
