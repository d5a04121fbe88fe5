/*
 * Fragment that lists invitations under two tabs and lets the user open an invitation or answer
 * it. OnCreateView inflates the layout, colours the title, result label and tabs, subscribes to
 * the view model's PropertyChanged and puts an adapter over ViewModel.Results on the list. A tab
 * change builds a fresh adapter and sets IsNew from the tab position. A Results change refreshes
 * the current adapter's items, and a ResultsText change updates the label. The nested adapter
 * fills each row from an InvitationVM and wires its RespondControl to the invitation's status
 * command.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.UI.Droid.Util;
using Controls;
using Google.Android.Material.Tabs;
using PrideTia.Apps.Native.Droid.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using XCalendarApp.Model.Data;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.Main;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Views.InvitesView;

namespace XCalendarApp.Native.Droid.Views.InvitesView
{
  public class InvitesViewFragment : ContentViewFragmentBase<InvitesVM>
  {
    private TabLayout tabInvites;
    private TextView txtTitle;
    private ListView invitesResults;
    private TextView lblResultsText;
    private InvitesResultAdapter adapter;

    #region Constructors

    public InvitesViewFragment(InvitesVM invitesVM)
      : base(invitesVM)
    {
    }

    #endregion Constructors

    #region Lifecycle

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
      try
      {
        var view = inflater.Inflate(Resource.Layout.InvitesViewFragment, container, false);
        txtTitle = view.FindViewById<TextView>(Resource.Id.txtTitle);
        tabInvites = view.FindViewById<TabLayout>(Resource.Id.tabInvites);
        invitesResults = view.FindViewById<ListView>(Resource.Id.invitesResults);
        lblResultsText = view.FindViewById<TextView>(Resource.Id.lblResultsText);

        // HeaderTextColor is read from the InvitesVM type, not from this fragment's view model
        // instance.
        var textColor = InvitesVM.HeaderTextColor.ToPlatformColor();

        txtTitle.Text = ViewModel.Title;
        txtTitle.SetTextColor(textColor);

        lblResultsText.Text = ViewModel.ResultsText;
        lblResultsText.SetTextColor(textColor);
        // Gone rather than Invisible, so an empty or null text leaves no blank space above the
        // list.
        lblResultsText.Visibility = !string.IsNullOrEmpty(ViewModel.ResultsText) ? ViewStates.Visible : ViewStates.Gone;

        // The order of adding matters: TabInvites_TabSelected treats position 0 as the new tab and
        // any other position as the old one.
        TabLayout.Tab tab1 = tabInvites.NewTab().SetText(ViewModel.NewTabTitle);
        tabInvites.AddTab(tab1);

        TabLayout.Tab tab2 = tabInvites.NewTab().SetText(ViewModel.OldTabTitle);
        tabInvites.AddTab(tab2);
        tabInvites.TabGravity = TabLayout.GravityFill;

        var textColorInt = textColor.ToArgb();
        // Unselected tabs use the colour at alpha 179 of 255 (about 70 %), and the selected tab
        // and indicator use it fully opaque.
        tabInvites.SetTabTextColors(textColor.WithAlpha(179).ToArgb(), textColorInt);
        tabInvites.SetSelectedTabIndicatorColor(textColorInt);
        ViewModel.PropertyChanged += ViewModel_PropertyChanged;

        adapter = new InvitesResultAdapter(MainActivity.Instance, ViewModel.Results);
        invitesResults.Adapter = adapter;

        // Both handlers are attached after the tabs are added, so a selection TabLayout makes
        // while tabs are added does not run TabInvites_TabSelected.
        tabInvites.TabSelected += TabInvites_TabSelected;
        invitesResults.ItemClick += InvitesResults_Click;
        return view;
      }
      catch (Exception ex) { GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex); return null; }
    }

    private void TabInvites_TabSelected(object sender, global::Google.Android.Material.Tabs.TabLayout.TabSelectedEventArgs e)
    {
      try
      {
        // The adapter is rebuilt from Results as it is at this moment, before IsNew changes. A
        // later Results change reaches the list through ViewModel_PropertyChanged.
        adapter = new InvitesResultAdapter(MainActivity.Instance, ViewModel.Results);
        invitesResults.Adapter = adapter;
        // Position 0 sets IsNew to true and position 1 sets it to false.
        bool value = e.Tab.Position == 0;
        ViewModel.IsNew = value;
      }
      catch (Exception ex) { GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex); }
    }

    private void InvitesResults_Click(object sender, AdapterView.ItemClickEventArgs e)
    {
      try
      {
        // The tapped row view is stored before the command runs, so it is already in place while
        // OnSelectCommand executes.
        MainActivity.Instance.LastAnchor = e.View;
        // The position indexes the adapter currently on the list, which is the one the latest tab
        // change or OnCreateView created.
        adapter[e.Position].OnSelectCommand();
      }
      catch (Exception ex) { GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex); }
    }

    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      try
      {
        switch (e.PropertyName)
        {
          case nameof(ViewModel.Results):
            // The existing adapter gets the new list, so the tab's adapter object stays on the
            // list.
            adapter.RefreshItems(ViewModel.Results);
            break;
          case nameof(ViewModel.ResultsText):
            lblResultsText.Text = ViewModel.ResultsText;
            lblResultsText.Visibility = !string.IsNullOrEmpty(ViewModel.ResultsText) ? ViewStates.Visible : ViewStates.Gone;
            break;
        }
      }
      catch (Exception ex) { GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex); }
    }
    #endregion Lifecycle

    public class InvitesResultAdapter : BaseListAdapter<InvitesVM.InvitationVM>
    {
      private Color primaryTextColor;
      private Color secondaryTextColor;

      public InvitesResultAdapter(Activity context, List<InvitesVM.InvitationVM> items) : base(Resource.Layout.InvitesComponent, context, items)
      {
        primaryTextColor = CalendarItemBase.AppointmentTextColor.ToPlatformColor();
        // The secondary colour is the appointment text colour at alpha 204 of 255 (80 %), used for
        // date, location and organizer.
        secondaryTextColor = CalendarItemBase.AppointmentTextColor.ToPlatformColor().WithAlpha(204);
      }

      protected override void GetView(InvitesVM.InvitationVM item, View convertView)
      {
        // The colour depends on both the item colour and its RSVP status and becomes the respond
        // control's background.
        var color = CalendarItemColorHelper.GetColor(item.Color, item.RsvpStatus);
        var txtSummary = convertView.FindViewById<TextView>(Resource.Id.txtSummary);
        txtSummary.Text = item.Text;
        txtSummary.SetTextColor(primaryTextColor);

        var txtDateTime = convertView.FindViewById<TextView>(Resource.Id.txtDateTime);
        txtDateTime.Text = item.FormattedDateTime;
        txtDateTime.SetTextColor(secondaryTextColor);

        var txtLocation = convertView.FindViewById<TextView>(Resource.Id.txtLocation);
        txtLocation.Text = item.Location;
        txtLocation.SetTextColor(secondaryTextColor);
        // Rows with no location or organizer hide that line with Gone, so the row closes up.
        txtLocation.Visibility = !string.IsNullOrEmpty(item.Location) ? ViewStates.Visible : ViewStates.Gone;

        var txtOrganizer = convertView.FindViewById<TextView>(Resource.Id.txtOrganizer);
        txtOrganizer.Text = item.Organizer;
        txtOrganizer.SetTextColor(secondaryTextColor);
        txtOrganizer.Visibility = !string.IsNullOrEmpty(item.Organizer) ? ViewStates.Visible : ViewStates.Gone;

        var respondControl = convertView.FindViewById<RespondControl>(Resource.Id.respondControl);
        respondControl.RespondSelectedColor = Color.White;
        respondControl.RespondBackgroundColor = color;
        respondControl.RsvpStatus = item.RsvpStatus;
        // The Click delegate is assigned again on every GetView call, so a recycled row answers
        // for the item it now shows. The status the command returns is written back to the
        // control.
        respondControl.Click = async (status) =>
        {
          try
          {
            respondControl.RsvpStatus = await item.OnSetStatusCommand(status);
          }
          catch (Exception ex) { GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex); }
        };
        // The row background is built from the same colour and RSVP status pair as the respond
        // control's colour.
        var drawable = CalendarItemButtonHelper.GetDrawable(item.Color, item.RsvpStatus);
        convertView.SetBackgroundDrawableExt(drawable);
      }
    }
  }
}
