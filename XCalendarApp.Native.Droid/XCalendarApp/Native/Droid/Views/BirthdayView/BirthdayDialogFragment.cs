/*
 * Shows one birthday in a dialog. OnCreateView finds the dialog's text views and fills them from
 * the view model, then colours the header and shows the age row only when the view model allows
 * it. When ShowOpenInBrowserUrl is set, it inflates a toolbar menu and sends that menu's clicks to
 * the view model's open-in-browser command. Exceptions during setup and in the handlers go to the
 * global fatal handler.
 */
using System;
using Android.Widget;
using PrideTia.Apps.Native.Droid.Dialogs;
using XCalendarApp.ViewModels.Views.BirthdayView;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.Native.Droid.Util;
using BraneLin.Apps.UI.Droid.Util;
using Controls;
using Android.Content;
using AndroidX.AppCompat.Widget;
using static Android.Views.View;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace XCalendarApp.Native.Droid.Views.BirthdayView;

public class BirthdayDialogFragment : DialogFragmentBase<BirthdayVM>
{
  private TextView txtName;
  private TextView txtDate;
  private TextView txtAge;
  private GroupLabel lblAge;

  public BirthdayDialogFragment() : base(layoutResourceId: Resource.Layout.dialog_birthday)
  {
  }

  public override void OnCreateView()
  {
    try
    {
      txtName = layout.FindViewById<TextView>(Resource.Id.db_txt_Name);
      txtDate = layout.FindViewById<TextView>(Resource.Id.db_txt_Date);
      txtAge = layout.FindViewById<TextView>(Resource.Id.db_txt_Age);
      lblAge = layout.FindViewById<GroupLabel>(Resource.Id.db_lbl_Age);

      var titleBgColor = ViewModel.HeaderBackgroundColor.ToPlatformColor();
      SetHeaderBackgroundColor(titleBgColor);

      // The menu and its click handler are attached only here, so when ShowOpenInBrowserUrl is
      // false the toolbar gets no items and Toolbar_MenuItemClick is never subscribed.
      if (ViewModel.ShowOpenInBrowserUrl)
      {
        toolbar.InflateMenu(Resource.Menu.settings_inapppurchases);
        var menu = toolbar.Menu;

        toolbar.MenuItemClick += Toolbar_MenuItemClick;
      }

      txtName.Text = ViewModel.Name;
      txtDate.Text = ViewModel.Date;
      lblAge.Visibility = ViewModel.AgeVisibility.ToVisibility();
      // Age is read only when AgeVisibility is true, so when the age row is hidden, Age.Value is
      // never touched and txtAge keeps its layout text.
      if (ViewModel.AgeVisibility)
      {
        txtAge.Text = ViewModel.Age.Value.ToString();
      }

      if (ViewModel.Account != null)
      {
        layout.SetAccountInfo(ViewModel.Account);
      }
    }
    catch (Exception ex)
    {
      GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
    }
  }

  private void Toolbar_MenuItemClick(object sender, Toolbar.MenuItemClickEventArgs e)
  {
    try
    {
      int id = e.Item.ItemId;

      // Only the open-in-browser item is handled; clicks on any other menu id are ignored.
      if (id == Resource.Id.action_open_in_browser)
      {
        ViewModel.OpenInBrowserCommand();
      }
    }
    catch (Exception ex)
    {
      GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
    }
  }

  private void Toolbar_NavigationClick(object sender, Toolbar.NavigationClickEventArgs e)
  {
    try
    {
      OnBackCommand();
    }
    catch (Exception ex)
    {
      GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
    }
  }
}
