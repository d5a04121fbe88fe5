/*
 * Shows an appointment as a fragment with a toolbar and two swipeable tabs, one for details and
 * one for people. OnCreateView finds the views in the inflated layout, builds the toolbar menu and
 * both tabs, binds each tab view to its part of the view model, and then subscribes to
 * PropertyChanged. From then on, view-model changes update menu visibility, the header colour and
 * the people tab title. Menu and back-arrow clicks go to view-model commands. A contact picked
 * elsewhere comes back through OnActivityResult and is passed to the people view.
 * ViewModel_PropertyChanged and SetHeaderColor read fields that OnCreateView assigns, so
 * OnCreateView must run first.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Database;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.ViewPager.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.UI.Droid.Util;
using Google.Android.Material.Tabs;
using PrideTia.Apps.Native.Droid.Dialogs;
using PrideTia.Apps.Native.Droid.Util;
using XCalendarApp.Native.Droid.Util;
using PrideTia.Apps.ViewModels;
using XCalendarApp.ViewModels.Views.AppointmentView;

namespace XCalendarApp.Native.Droid.Views.AppointmentView;

public class AppointmentDialogFragment : DialogFragmentBase<AppointmentVM>
{
    Toolbar? appointmentToolbar;
    TabLayout tabLayout;
    ViewPager viewPager;

    TabLayout.Tab? detailsTab;
    TabLayout.Tab peopleTab;

    AppointmentTabDetailsView? appointmentTabDetailsView;
    AppointmentTabPeopleView? appointmentTabPeopleView;

    /// <summary>
    /// The menu item fields stay null until OnCreateView has inflated the toolbar menu and looked
    /// each item up by id.
    /// </summary>
    IMenuItem? btnSave;
    IMenuItem? btnDelete;
    IMenuItem? btnCopy;
    IMenuItem? btnOpenInBrowser;
    IMenuItem? btnShare;
    IMenuItem? btnDebug;

    /// <summary>
    /// Serves a fixed list of views that already exist as pager pages. Each page's key object is
    /// the view itself, which is why IsViewFromObject can compare the two directly.
    /// </summary>
    public class TabPagerAdapter : PagerAdapter
    {
        List<View> views;

        public TabPagerAdapter(List<View> views)
            : base()
        {
            this.views = views;
        }

        public override int Count => views.Count;

        /// <summary>
        /// Adds the view at this position to the container and returns that same view as the page
        /// key. A position past the end of the list returns null. Any exception goes to the fatal
        /// handler, and null is returned.
        /// </summary>
        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            try
            {
                if (position < views.Count)
                {
                    var view = views[position];
                    container.AddView(view);
                    return view;
                }
                return null;
            }
            catch (Exception error)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(error);
                return null;
            }
        }

        /// <summary>
        /// True only when the key returned by InstantiateItem is this very view.
        /// </summary>
        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            return view == @object;
        }
    }

    /// <summary>
    /// Moves the pager to the selected tab's index with a smooth scroll. The other direction, pager
    /// to tab, is handled by the TabLayoutOnPageChangeListener added in OnCreateView. Reselecting
    /// or unselecting a tab does nothing.
    /// </summary>
    public class OnTabSelectedListener : Java.Lang.Object, TabLayout.IOnTabSelectedListener
    {
        private ViewPager viewPager;

        public OnTabSelectedListener(ViewPager viewPager)
        {
            this.viewPager = viewPager;
        }
        public void OnTabSelected(TabLayout.Tab tab)
        {
            viewPager.SetCurrentItem(tab.Position, true);
        }

        public void OnTabReselected(TabLayout.Tab tab)
        {
        }

        public void OnTabUnselected(TabLayout.Tab tab)
        {
        }
    }

    /// <summary>
    /// The layout resource passed here is the one whose views OnCreateView finds through layout.
    /// </summary>
    public AppointmentDialogFragment() : base(Resource.Layout.DialogAppointmentView, false, true)
    {
    }

    public override void OnCreateView()
    {
        try
        {
            // If an id is not in the layout, FindViewById returns null, the calls below throw, and
            // the catch at the end hands the error to the fatal handler.
            appointmentToolbar = layout.FindViewById<Toolbar>(Resource.Id.appointment_toolbar);
            tabLayout = layout.FindViewById<TabLayout>(Resource.Id.tabs);
            viewPager = layout.FindViewById<ViewPager>(Resource.Id.viewpager);

            appointmentToolbar.SetNavigationIcon(Resource.Drawable.ic_arrow_back_white_24dp);

            // want status bar to appear under nav bar
            if (!ShowsDialog && (int)Build.VERSION.SdkInt <= 29)
            {
                int statusBarHeight = StatusBarHelper.GetStatusBarHeight();

                // setup header bar for tall screens

                appointmentToolbar.SetPadding(0, statusBarHeight, 0, 0);
            }

            appointmentToolbar.SetTitleTextColor(Color.White);
            appointmentToolbar.SetSubtitleTextColor(Color.White);

            appointmentToolbar.NavigationClick += Toolbar_NavigationClick;
            // The title is set only once here, because ViewModel_PropertyChanged has no case for
            // Title.
            appointmentToolbar.Title = ViewModel.Title;
            // The menu must be inflated before the FindItem calls below, or they find nothing.
            appointmentToolbar.InflateMenu(Resource.Menu.menu_appointment_fragment);

            var menu = appointmentToolbar.Menu;

            btnSave = menu.FindItem(Resource.Id.btn_save);
            btnDelete = menu.FindItem(Resource.Id.btn_delete);
            btnCopy = menu.FindItem(Resource.Id.btn_copy);
            btnOpenInBrowser = menu.FindItem(Resource.Id.btn_open_caldav_calendar);
            btnShare = menu.FindItem(Resource.Id.btn_share);
            btnDebug = menu.FindItem(Resource.Id.btn_debug);

            // These set the starting visibility. Later changes arrive one property at a time
            // through ViewModel_PropertyChanged.
            btnSave.SetVisible(ViewModel.SaveButtonVisible);
            btnDelete.SetVisible(ViewModel.DeleteButtonVisible);
            btnCopy.SetVisible(ViewModel.CopyButtonVisible);
            btnOpenInBrowser.SetVisible(ViewModel.OpenInBrowserButtonVisible);
            btnShare.SetVisible(ViewModel.ShareButtonVisible);
            btnDebug.SetVisible(ViewModel.DebugButtonVisible);
    
            appointmentToolbar.MenuItemClick += AppointmentToolbar_MenuItemClick;

            // The order in which tabs are added sets their positions, details 0 and people 1. This
            // must match the order of views in the list below, because OnTabSelectedListener uses
            // tab.Position as the pager index.
            detailsTab = tabLayout.NewTab().SetText(ViewModel.DetailsTabTitle);
            tabLayout.AddTab(detailsTab);

            peopleTab = tabLayout.NewTab().SetText(ViewModel.PeopleTabTitle);
            tabLayout.AddTab(peopleTab);

            tabLayout.TabGravity = TabLayout.GravityFill;

            appointmentTabDetailsView = new AppointmentTabDetailsView(MainActivity);
            appointmentTabDetailsView.BindToScreen(ViewModel.Details);

            appointmentTabPeopleView = new AppointmentTabPeopleView(MainActivity);
            appointmentTabPeopleView.BindToScreen(ViewModel.People);
            appointmentTabPeopleView.ParentFragment = this;

            // List order is page order: details view first, then people view.
            var list = new List<View>();
            list.Add(appointmentTabDetailsView);
            list.Add(appointmentTabPeopleView);

            var adapter = new TabPagerAdapter(list);
            viewPager.Adapter = adapter;

            // Together these two listeners keep tabs and pages in step: swiping selects the
            // matching tab, and tapping a tab scrolls the pager.
            viewPager.AddOnPageChangeListener(new TabLayout.TabLayoutOnPageChangeListener(tabLayout));
            tabLayout.AddOnTabSelectedListener(new OnTabSelectedListener(viewPager));

            // The subscription comes after every field the handler touches has been assigned, so
            // no early notification finds a null button or tab.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;

            // Applies the starting colour; later changes come through the
            // AppointmentBackgroundColor case.
            SetHeaderColor();    
        }
        catch (Exception error)
        {
            // A failure at any step leaves the rest of the setup undone.
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(error);
        }
    }
    
    [Obsolete]
    public override void OnActivityResult(int requestCode, int resultCode, Intent data)
    {
        // Only successful results are examined. Cancelled or failed results go straight to the
        // base call.
        if (resultCode == (int)Android.App.Result.Ok)

        {
            // Only the request code the people view uses when it starts the contact picker is
            // handled here; a result carrying any other code falls through to the base handler
            // untouched.
            if (requestCode == AppointmentTabPeopleView.PickContactEMailRequestCode)
            {

                string useremailaddress = null;
                string username = null;

                var contactUri = data.Data;
                // A null projection returns every column of the picked contact's row, and only the
                // first row is read.
                ICursor contactData = MainActivity.ContentResolver.Query(contactUri, null, null, null, null);
                if (contactData.MoveToFirst())
                {
                    int emailColumn = contactData.GetColumnIndex(ContactsContract.CommonDataKinds.Email.InterfaceConsts.Data1);
                    int nameColumn = contactData.GetColumnIndex(ContactsContract.ContactsColumns.DisplayName);

                    useremailaddress = contactData.GetString(emailColumn);
                    username = contactData.GetString(nameColumn);
                 }
                 contactData.Close();

                // A picked entry is added only when an e-mail was read. The name may still be
                // null.
                if ((useremailaddress != null))
                {
                    appointmentTabPeopleView.AddPickedEMail(username, useremailaddress);
                }
            }
        }

        // The base handler runs for every result, including one handled above.
        base.OnActivityResult(requestCode, resultCode, data);
    }

    /// <summary>
    /// Each known property name triggers only its own UI update. Names not listed here are ignored.
    /// </summary>
    void ViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            case nameof(ViewModel.SaveButtonVisible):
                btnSave.SetVisible(ViewModel.SaveButtonVisible);
                break;
            case nameof(ViewModel.DeleteButtonVisible):
                btnDelete.SetVisible(ViewModel.DeleteButtonVisible);
                break;
            case nameof(ViewModel.CopyButtonVisible):
                btnCopy.SetVisible(ViewModel.CopyButtonVisible);
                break;
            case nameof(ViewModel.OpenInBrowserButtonVisible):
                btnOpenInBrowser.SetVisible(ViewModel.OpenInBrowserButtonVisible);
                break;
            case nameof(ViewModel.ShareButtonVisible):
                btnShare.SetVisible(ViewModel.ShareButtonVisible);
                break;
            case nameof(ViewModel.DebugButtonVisible):
                btnDebug.SetVisible(ViewModel.DebugButtonVisible);
                break;

            case nameof(ViewModel.AppointmentBackgroundColor):
                SetHeaderColor();
                break;

            case nameof(ViewModel.PeopleTabTitle):
                peopleTab.SetText(ViewModel.PeopleTabTitle);
                break;
        }
    }

    /// <summary>
    /// Converts the view-model colour to a platform colour and paints the toolbar, the tab strip
    /// and the base header with it, so all three always match.
    /// </summary>
    void SetHeaderColor()
    {
        var color = ViewModel.AppointmentBackgroundColor.ToPlatformColor();

        appointmentToolbar.SetBackgroundColor(color);
        tabLayout.SetBackgroundColor(color);

        base.SetHeaderBackgroundColor(color);
    }

    protected override void SetBusyState(bool isBusy)
    {
        base.SetBusyState(isBusy);
    }

    /// <summary>
    /// Turns each toolbar menu id into the matching view-model command. An id with no case is
    /// ignored, and any exception from a command goes to the fatal handler.
    /// </summary>
    void AppointmentToolbar_MenuItemClick(object? sender, Toolbar.MenuItemClickEventArgs e)
    {
        try
        {
            switch (e.Item.ItemId)
            {
                case Resource.Id.btn_save:
                    ViewModel.OnSaveCommand();
                    break;
                case Resource.Id.btn_delete:
                    ViewModel.OnDeleteCommand();
                    break;
                case Resource.Id.btn_copy:
                    ViewModel.OnCopyCommand();
                    break;
                case Resource.Id.btn_share:
                    ViewModel.OnShareCommand(0);
                    break;
                case Resource.Id.btn_open_caldav_calendar:
                    ViewModel.OnOpenInBrowserCommand();
                    break;
                case Resource.Id.btn_debug:
                    ViewModel.OnDebugAppointmentCommand();
                    break;
            }

        }
        catch (Exception error)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(error);
        }
    }

    /// <summary>
    /// The back arrow runs the same OnBackCommand as other back navigation, and its errors are
    /// handled as fatal.
    /// </summary>
    void Toolbar_NavigationClick(object? sender, Toolbar.NavigationClickEventArgs e)
    {
        try
        {
            OnBackCommand();
        }
        catch (Exception error)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(error);
        }
    }
}
