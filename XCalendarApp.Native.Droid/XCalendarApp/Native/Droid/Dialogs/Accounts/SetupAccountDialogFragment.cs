/*
 * Lets the user configure an account. They can choose which of its calendars are displayed, toggle
 * syncing contact birthdays, finish, or remove the account. OnCreateView takes the layout, toolbar
 * and MainActivity from DialogFragmentBase and fills them from SetupAccountDialogVM. User changes
 * are written straight back into view-model properties, both SyncContactsBirthdays and each
 * calendar's Display. Both the Done button and the toolbar's done menu item call the same
 * OnFinishCommand. Exceptions in each callback go to the global fatal handler.
 */
namespace XCalendarApp.Native.Droid.Dialogs.Accounts {
    using Android.Views;
    using Android.Widget;
    using AndroidX.AppCompat.Widget;
    using BraneLin.Apps.Common.ExceptionHandling;
    using BraneLin.Apps.UI.Droid.Util;
    using PrideTia.Apps.Native.Droid.Dialogs;
    using PrideTia.Apps.Native.Droid.Util;
    using System;
    using System.Collections.Generic;
    using ViewModels.Dialogs.Accounts;

    public class SetupAccountDialogFragment : DialogFragmentBase<SetupAccountDialogVM> {

        public SetupAccountDialogFragment() : base(Resource.Layout.SetupAccountDialog, true, false) {
        }

        public override void OnCreateView() {
            try {
                LinearLayout layoutContacts = layout.FindViewById<LinearLayout>(Resource.Id.layoutContacts);
                AppCompatCheckBox chkSyncContactBirthdays = layout.FindViewById<AppCompatCheckBox>(Resource.Id.chkContactsSync);
                // Held as a plain View because only Click and Visibility are used.
                View btnRemove = layout.FindViewById<Button>(Resource.Id.btnRemoveAccount);
                Button btnDone = layout.FindViewById<Button>(Resource.Id.btnDone);
                global::Controls.ItemsControl itmsCalendars = layout.FindViewById<global::Controls.ItemsControl>(Resource.Id.itmsCalendars);

                // Fills the account header from ViewModel.AccountInfo through an extension on the
                // layout.
                layout.SetAccountInfo(ViewModel.AccountInfo);
                toolbar.SetNavigationIcon(Resource.Mipmap.ic_back);
                toolbar.InflateMenu(Resource.Menu.setup_account_menu);
                toolbar.MenuItemClick += Toolbar_MenuItemClick;

                btnRemove.Click += BtnRemove_Click;
                // The remove button is hidden when the view model does not allow removal.
                btnRemove.Visibility = ViewModel.ButtonRemoveVisible.ToVisibility();

                btnDone.Click += BtnDone_Click;

                // The initial state is set before CheckedChange is subscribed, so loading the
                // value does not write it back into the view model.
                chkSyncContactBirthdays.Checked = ViewModel.SyncContactsBirthdays;
                // The whole contacts section is hidden unless the view model offers birthdays from
                // contacts.
                layoutContacts.Visibility = ViewModel.BirthdaysFromContacts.ToVisibility();
                chkSyncContactBirthdays.CheckedChange += (object s, CompoundButton.CheckedChangeEventArgs e) => {
                    try {
                        ViewModel.SyncContactsBirthdays = e.IsChecked;
                    } catch(Exception ex) {
                        GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, nameof(OnCreateView));
                    }
                };

                CalendarsListAdapter calendarAdapter = new CalendarsListAdapter(MainActivity, ViewModel.Calendars);
                itmsCalendars.Adapter = calendarAdapter;
            } catch(Exception ex) {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, nameof(OnCreateView));
            }
        }

        private void BtnDone_Click(object sender, EventArgs e) {
            try {
                ViewModel.OnFinishCommand();
            } catch(Exception ex) {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, nameof(BtnDone_Click));
            }
        }

        private void Toolbar_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e) {
            try {
                // Only the done item is handled, and it does the same thing as the Done button.
                // Other menu items are ignored.
                if(e.Item.ItemId == Resource.Id.mnuDone) {
                    ViewModel.OnFinishCommand();
                }
            } catch(Exception ex) {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, nameof(Toolbar_MenuItemClick));
            }
        }

        private void BtnRemove_Click(object sender, EventArgs e) {
            try {
                ViewModel.OnRemoveAccountCommand();
            } catch(Exception ex) {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, nameof(BtnRemove_Click));
            }
        }

        /// <summary>
        /// Shows one checkbox per calendar, labelled with the calendar's name and checked when the
        /// calendar is displayed.
        /// </summary>
        public class CalendarsListAdapter : BaseListAdapter<SetupAccountDialogVM.CalendarSetupVM> {
            public CalendarsListAdapter(Android.App.Activity context, List<SetupAccountDialogVM.CalendarSetupVM> items) : base(Resource.Layout.CalendarItemSetup, context, items) {
            }

            protected override void GetView(SetupAccountDialogVM.CalendarSetupVM item, View convertView) {
                AppCompatCheckBox chkName = convertView.FindViewById<AppCompatCheckBox>(Resource.Id.chkName);
                chkName.Text = item.Name;
                // Set before the handler is attached, so showing the row does not change the
                // item's Display value.
                chkName.Checked = item.Display;

                chkName.CheckedChange += (object sender, CompoundButton.CheckedChangeEventArgs ea) => {
                    try {
                        item.Display = ea.IsChecked;
                    } catch(Exception ex) {
                        GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, nameof(GetView));
                    }
                };
            }
        }
    }
}
