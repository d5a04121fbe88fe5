/*
 * Connects view models to the Android UI: dialog fragments, full-screen view fragments and
 * anchored popup menus. Registration happens in two overrides of base-class hooks. Each entry
 * either pairs a view-model type with a fragment type and a boolean flag, supplies a factory
 * returning a fragment and flag, or shows the UI directly and returns null. Popup menus anchor to
 * the main activity's LastAnchor and forward item clicks to view-model command methods. Any
 * exception thrown from a click handler goes to the global fatal error handler.
 */
using System;
using Android.Content;
using Android.Views;
using AndroidX.AppCompat.View.Menu;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Platform;
using PrideTia.Apps.Native.Droid;
using XCalendarApp.Native.Droid.Dialogs;
using XCalendarApp.Native.Droid.Dialogs.Accounts;
using XCalendarApp.Native.Droid.Dialogs.Debug;
using XCalendarApp.Native.Droid.Dialogs.Settings;
using XCalendarApp.Native.Droid.Dialogs.Startup;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.AppointmentView;
using XCalendarApp.Native.Droid.Views.BirthdayView;
using XCalendarApp.Native.Droid.Views.DayView;
using XCalendarApp.Native.Droid.Views.InvitesView;
using XCalendarApp.Native.Droid.Views.ListV;
using XCalendarApp.Native.Droid.Views.Main;
using XCalendarApp.Native.Droid.Views.MonthView;
using XCalendarApp.Native.Droid.Views.SearchView;
using XCalendarApp.Native.Droid.Views.WeekView;
using XCalendarApp.Native.Droid.Views.WeekView2;
using XCalendarApp.Native.Droid.Views.YearView;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Dialogs.Accounts;
using XCalendarApp.ViewModels.Dialogs.Debug;
using XCalendarApp.ViewModels.Dialogs.Settings;
using XCalendarApp.ViewModels.Dialogs.Startup;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.ViewModels.Views;
using XCalendarApp.ViewModels.Views.AppointmentView;
using XCalendarApp.ViewModels.Views.BirthdayView;
using XCalendarApp.ViewModels.Views.DayView;
using XCalendarApp.ViewModels.Views.InvitesView;
using XCalendarApp.ViewModels.Views.ListView;
using XCalendarApp.ViewModels.Views.MonthView;
using XCalendarApp.ViewModels.Views.MonthView.MonthDayPopup;
using XCalendarApp.ViewModels.Views.SearchView;
using XCalendarApp.ViewModels.Views.WeekView;
using XCalendarApp.ViewModels.Views.WeekView2;
using XCalendarApp.ViewModels.Views.YearView;

namespace XCalendarApp.Native.Droid
{
    /// <summary>
    /// Uses the inherited _mainActivity and _deviceInfo fields; popup and dialog helpers cast
    /// _mainActivity to Context or FragmentActivity, so the accessor's activity must be both.
    /// </summary>
    public class NavigationManager : NavigationManagerBase
    {
        public NavigationManager(IMainActivityAccessor mainActivityAccessor, IDeviceInfo deviceInfo)
            : base(mainActivityAccessor, deviceInfo)
        {
        }

        /// <summary>
        /// Base registrations are made first, then this platform's own dialogs are added on top.
        /// </summary>
        protected override void CreateDialogBuilders()
        {
            base.CreateDialogBuilders();

            // The account and settings dialogs below pass a fixed false flag; only the debug,
            // birthday, appointment and first-startup entries compute it from the form factor.
            AddDialog<SetupAccountDialogVM, SetupAccountDialogFragment>(false);
            AddDialog<AccountAddedDialogVM, AccountAddedDialogFragment>(false);
            AddDialog<OptionsSettingsDialogVM, OptionsSettingsDialogFragment>(false);
            AddDialog<ViewOptionsSettingsDialogVM, ViewOptionsSettingsDialogFragment>(false);
            AddDialog<SelectWeekViewTypeDialogVM, SelectWeekViewTypeDialogFragment>(false);
            AddDialog<SyncOptionsSettingsDialogVM, SyncOptionsSettingsDialogFragment>(false);
            AddDialog<TimeZoneOptionsSettingsDialogVM, TimeZoneOptionsSettingsDialogFragment>(false);
            AddDialog<AppointmentOptionsSettingsDialogVM, AppointmentOptionsSettingsDialogFragment>(false);
            AddDialog<ThemeSettingsDialogVM, ThemeSettingsDialogFragment>(false);
            AddDialog<RemindersSettingsDialogVM, RemindersSettingsDialogFragment>(false);
            AddDialog<ColorSettingsDialogVM, ColorSettingsDialogFragment>(false);
            AddDialog<SelectWidgetThemeDialogVM, SelectWidgetThemeDialogFragment>(false);
            AddDialog<EmojiSettingsDialogVM, EmojiSettingsDialogFragment>(false);
            AddDialog<SelectEmojiDialogVM, SelectEmojiDialogFragment>(false);
            // Evaluates to true only when the device FormFactor is Small, so the flag differs
            // between small and larger devices.
            AddDialog<DebugAppointmentDialogVM, DebugAppointmentDialogFragment>(_deviceInfo.FormFactor == FormFactorType.Small);
            // Time-zone selection is the only type-pair registration here with a constant true
            // flag.
            AddDialog<SelectTimeZoneDialogVM, SelectTimeZoneDialogFragment>(true);
            AddDialog<BirthdayVM, BirthdayDialogFragment>(_deviceInfo.FormFactor == FormFactorType.Small);
            AddDialog<AppointmentVM, AppointmentDialogFragment>(_deviceInfo.FormFactor == FormFactorType.Small);

            // A factory is used instead of a type pair so a second widget settings dialog is not
            // stacked on one already showing.
            AddDialog<WidgetSettingsDialogVM>((vm, waitSemaphore) =>
            {
                // When the current dialog is already a widget settings dialog, waitSemaphore is
                // released (if one was given) so whoever waits on it can continue, and a null
                // fragment is returned so nothing new is shown.
                if (GetCurrentDialogFragment() is WidgetSettingsDialogFragment)
                {
                    waitSemaphore?.Release();
                    return (null, false);
                }

                var dialog = new WidgetSettingsDialogFragment();
                // Init hands the semaphore to the fragment, so releasing it for a shown dialog is
                // left to the fragment.
                dialog.Init(vm, waitSemaphore);
                return (dialog, false);
            });

            AddDialog<SelectThemeDialogVM>((vm, waitSemaphore) =>
            {
                var dialog = new SelectThemeDialogFragment();
                dialog.Init(vm, waitSemaphore);
                return (dialog, false);
            });
                
            AddDialog<FirstStartupDialogVM>((vm, waitSemaphore) =>
            {
                var dialog = new FirstStartupDialogFragment();
                dialog.Init(vm, waitSemaphore);
                // The flag is computed at build time from the form factor, true only on Small
                // devices.
                return (dialog, _deviceInfo.FormFactor == FormFactorType.Small);
            });


            // These fragments take the view model in their constructor, do not receive
            // waitSemaphore and always pass true.
            AddDialog<AppointmentColorPickerVM>((vm, waitSemaphore) =>
                (new AppointmentColorPickerDialogFragment(vm), true));

            AddDialog<MonthDayPopupVM>((vm, waitSemaphore) =>
                (new MonthDayPopupDialogFragment(vm), true));

            // The picker is shown by ShowFavoriteEmojiPickerVM through its own fragment
            // transaction; the null fragment tells the caller there is nothing more to present.
            AddDialog<FavoriteEmojiPickerVM>((vm, waitSemaphore) =>
            {
                ShowFavoriteEmojiPickerVM(vm);
                return (null, false);
            });
        }

        /// <summary>
        /// View factories either return a fragment for the caller to host, or present a popup or
        /// dialog themselves and return null.
        /// </summary>
        protected override void CreateViewBuilders()
        {
            base.CreateViewBuilders();

            // Null is returned because ShowAskAppointmentRecurrenceTypeVM has already shown a
            // popup menu anchored to LastAnchor.
            AddView<AskAppointmentRecurrenceTypeVM>(vm =>
            {
                ShowAskAppointmentRecurrenceTypeVM(vm);
                return null;
            });
            AddView<LocationVM>(vm =>
            {
                ShowLocationVM(vm);
                return null;
            });
            AddView<FilterVM>(vm =>
            {
                ShowFilterVM(vm);
                return null;
            });
            AddView<DragAndDropOptionPickerVM>(vm =>
            {
                ShowDragAndDropOptionPickerVM(vm);
                return null;
            });
            AddView<MonthsVM>(vm => new MonthViewFragment(vm));
            // Both week-view namespaces define WeeksVM and WeekViewFragment, so full names are
            // needed to keep the two registrations apart.
            AddView<XCalendarApp.ViewModels.Views.WeekView.WeeksVM>(vm => new XCalendarApp.Native.Droid.Views.WeekView.WeekViewFragment(vm));
            AddView<XCalendarApp.ViewModels.Views.WeekView2.WeeksVM>(vm => new XCalendarApp.Native.Droid.Views.WeekView2.WeekViewFragment(vm));
            AddView<DaysVM>(vm => new DayViewFragment(vm));
            AddView<ListVM>(vm => new ListViewFragment(vm));
            AddView<YearsVM>(vm => new YearViewFragment(vm));
            AddView<SearchVM>(vm => new SearchViewFragment(vm));
            AddView<InvitesVM>(vm => new InvitesViewFragment(vm));
        }

        /// <summary>
        /// Shows the filter dialog in its own back-stack transaction rather than returning a
        /// fragment to the caller.
        /// </summary>
        private void ShowFilterVM(FilterVM filterVM)
        {
            var dialog = new FilterDialogFragment(filterVM);

            // A fresh GUID is used as both the back-stack name and the fragment tag, so repeated
            // shows never reuse a tag.
            string tag = Guid.NewGuid().ToString();
            FragmentTransaction fragmentTransaction = ((FragmentActivity)_mainActivity).SupportFragmentManager.BeginTransaction();
            // Adding the transaction to the back stack lets the Back button pop the dialog;
            // DialogFragment.Show with a transaction commits it.
            fragmentTransaction.AddToBackStack(tag);
            dialog.Show(fragmentTransaction, tag);
        }

        /// <summary>
        /// Same transaction pattern as ShowFilterVM, with a new GUID tag per call.
        /// </summary>
        private void ShowFavoriteEmojiPickerVM(FavoriteEmojiPickerVM vm)
        {
            var dialog = new FavoriteEmojiPickerDialogFragment(vm);

            string tag = Guid.NewGuid().ToString();
            FragmentTransaction fragmentTransaction = ((FragmentActivity)_mainActivity).SupportFragmentManager.BeginTransaction();
            fragmentTransaction.AddToBackStack(tag);
            dialog.Show(fragmentTransaction, tag);
        }


        /// <summary>
        /// Builds a drag-and-drop menu of one copy and one move action plus three suggestion slots
        /// each, all configured from the view model.
        /// </summary>
        private void ShowDragAndDropOptionPickerVM(DragAndDropOptionPickerVM vm)
        {
            var menu = new PopupMenu((Context)_mainActivity, _mainActivity.LastAnchor);
            menu.Inflate(Resource.Menu.menu_drag_drop_options);

            var copyItem = menu.Menu.FindItem(Resource.Id.ActionDragDropCopy);
            var copyItem1 = menu.Menu.FindItem(Resource.Id.ActionDragDropCopy1);
            var copyItem2 = menu.Menu.FindItem(Resource.Id.ActionDragDropCopy2);
            var copyItem3 = menu.Menu.FindItem(Resource.Id.ActionDragDropCopy3);
            var moveItem = menu.Menu.FindItem(Resource.Id.ActionDragDropMove);
            var moveItem1 = menu.Menu.FindItem(Resource.Id.ActionDragDropMove1);
            var moveItem2 = menu.Menu.FindItem(Resource.Id.ActionDragDropMove2);
            var moveItem3 = menu.Menu.FindItem(Resource.Id.ActionDragDropMove3);

            // Visibility is set per item, so the view model decides which of the eight entries
            // appear.
            copyItem.SetVisible(vm.CopyButtonVisibility);
            copyItem1.SetVisible(vm.CopyButton1Visibility);
            copyItem2.SetVisible(vm.CopyButton2Visibility);
            copyItem3.SetVisible(vm.CopyButton3Visibility);
            moveItem.SetVisible(vm.MoveButtonVisibility);
            moveItem1.SetVisible(vm.MoveButton1Visibility);
            moveItem2.SetVisible(vm.MoveButton2Visibility);
            moveItem3.SetVisible(vm.MoveButton3Visibility);

            // Titles come from the view model, replacing those in the menu resource; the
            // suggestion slots carry the suggested text.
            copyItem.SetTitle(vm.CopyText);
            copyItem1.SetTitle(vm.CopySuggestion1);
            copyItem2.SetTitle(vm.CopySuggestion2);
            copyItem3.SetTitle(vm.CopySuggestion3);
            moveItem.SetTitle(vm.MoveText);
            moveItem1.SetTitle(vm.MoveSuggestion1);
            moveItem2.SetTitle(vm.MoveSuggestion2);
            moveItem3.SetTitle(vm.MoveSuggestion3);

            // The handler is attached to the PopupMenu, whose MenuBuilder is reused by the helper
            // below, so clicks in the helper's popup still arrive here.
            menu.MenuItemClick += (sender, menuItem) =>
            {
                // Exceptions from view-model commands are sent to the fatal handler instead of
                // escaping into the Android click dispatch.
                try
                {
                    switch (menuItem.Item.ItemId)
                    {
                        case Resource.Id.ActionDragDropCopy:
                            vm.OnButtonCopyCommand();
                            break;
                        case Resource.Id.ActionDragDropCopy1:
                            vm.OnButtonCopy1Command();
                            break;
                        case Resource.Id.ActionDragDropCopy2:
                            vm.OnButtonCopy2Command();
                            break;
                        case Resource.Id.ActionDragDropCopy3:
                            vm.OnButtonCopy3Command();
                            break;
                        case Resource.Id.ActionDragDropMove:
                            vm.OnButtonMoveCommand();
                            break;
                        case Resource.Id.ActionDragDropMove1:
                            vm.OnButtonMove1Command();
                            break;
                        case Resource.Id.ActionDragDropMove2:
                            vm.OnButtonMove2Command();
                            break;
                        case Resource.Id.ActionDragDropMove3:
                            vm.OnButtonMove3Command();
                            break;
                        // Unknown item ids are ignored.
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                }       
            };

            // MenuPopupHelper is used instead of PopupMenu.Show so SetForceShowIcon can display
            // item icons; the cast requires the AppCompat PopupMenu menu to be a MenuBuilder.
            MenuPopupHelper menuHelper = new MenuPopupHelper((Context)_mainActivity, (MenuBuilder)menu.Menu, _mainActivity.LastAnchor);
            menuHelper.SetForceShowIcon(true);
            // The dismiss listener is on the helper, so OnButtonCancelCommand runs whenever its
            // popup is dismissed.
            menuHelper.SetOnDismissListener(new DismissListenerAction(() => vm.OnButtonCancelCommand()));
            menuHelper.Show();
        }

        /// <summary>
        /// Unlike the drag-and-drop menu, no dismiss listener is set, so closing this menu without
        /// a choice calls no view-model command.
        /// </summary>
        private void ShowAskAppointmentRecurrenceTypeVM(AskAppointmentRecurrenceTypeVM askAppointmentRecurrenceTypeVM)
        {
            var menu = new PopupMenu((Context)_mainActivity, _mainActivity.LastAnchor);
            menu.Inflate(Resource.Menu.menu_appointment_recurrence_type);

            menu.MenuItemClick += (sender, menuItem) =>
            {
                try
                {
                    // Only the occurrence and series items map to commands; any other id does
                    // nothing.
                    switch (menuItem.Item.ItemId)
                    {
                        case Resource.Id.openOccurrence:
                            askAppointmentRecurrenceTypeVM.OnOpenOccurrenceCommand();
                            break;
                        case Resource.Id.openSeries:
                            askAppointmentRecurrenceTypeVM.OnOpenSeriesCommand();
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                }      
            };
            MenuPopupHelper menuHelper = new MenuPopupHelper((Context)_mainActivity, (MenuBuilder)menu.Menu, _mainActivity.LastAnchor);
            menuHelper.SetForceShowIcon(true);
            menuHelper.Show();
        }
        
        /// <summary>
        /// Same popup pattern for a location: one item starts navigation, the other shows the
        /// location on a map.
        /// </summary>
        private void ShowLocationVM(LocationVM locationVM)
        {
            var menu = new PopupMenu((Context)_mainActivity, _mainActivity.LastAnchor);
            menu.Inflate(Resource.Menu.menu_location);

            menu.MenuItemClick += (sender, menuItem) =>
            {
                try
                {
                    switch (menuItem.Item.ItemId)
                    {
                        case Resource.Id.itemNavigateTo:
                            locationVM.OnNavigateToCommand();
                            break;
                        case Resource.Id.itemShowOnMap:
                            locationVM.OnShowOnMapCommand();
                            break;
                        default:
                            break;
                    }
                }
                catch (Exception ex)
                {
                    GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                }
            };
            // The helper here is built from the static MainActivity.Instance and its LastAnchor,
            // while the PopupMenu above uses _mainActivity.
            MenuPopupHelper menuHelper = new MenuPopupHelper(MainActivity.Instance, (MenuBuilder)menu.Menu,
                MainActivity.Instance.LastAnchor);
            menuHelper.SetForceShowIcon(true);
            menuHelper.Show();
        }
    }
}
