/*
 * Shows a frameless dialog pinned to the top right of the screen, 50dp below the top, that lists
 * the filter items of the view model passed in. Each item row binds a tinted checkbox and a nested
 * list of calendar names. Tapping either the row or the checkbox toggles the box, and every change
 * goes to that item's OnFilterCommand.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Fragment.App;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.UI.Droid.Util;
using Controls;
using PrideTia.Apps.Native.Droid.Util;
using XCalendarApp.Native.Droid;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.ViewModels.Main;

namespace XCalendarApp.Native.Droid.Views.Main;

public class FilterDialogFragment : AndroidX.Fragment.App.DialogFragment
{
    private FilterVM ViewModel { get; set; }

    public FilterDialogFragment(FilterVM viewModel)
    {
        ViewModel = viewModel;
    }

    public override global::Android.App.Dialog OnCreateDialog(Bundle savedInstanceState)
    {
        try
        {
            global::Android.App.Dialog dialog = base.OnCreateDialog(savedInstanceState);
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);
            return dialog;
        }
        catch (System.Exception e)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
            throw;
        }
    }

    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        try
        {
            View v = inflater.Inflate(Resource.Layout.dialog_filter, container, false);

            var window = Dialog.Window;
            // With top-right gravity, X and Y are offsets from those edges. X = 0 keeps the dialog
            // against the right edge and Y moves it 50dp down.
            window.SetGravity(GravityFlags.Top | GravityFlags.Right);
            var winParams = window.Attributes;
            winParams.X = 0;
            winParams.Y = PixelHelper.DipToPixels(50);
            window.Attributes = winParams;

            ItemsControl filterItems = v.FindViewById<ItemsControl>(Resource.Id.filterItems);
            // The adapter is given the view model's own item list and renders each FilterItem
            // through FilterItemsAdapter.GetView.
            filterItems.Adapter = new FilterItemsAdapter(MainActivity.Instance, ViewModel.Items);

            // A tap outside the dialog closes it.
            Dialog.SetCanceledOnTouchOutside(true);

            SetStyle((int)DialogFragmentStyle.NoFrame, 0);

            this.Cancelable = true;

            return v;
        }
        catch (System.Exception e)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
            throw;
        }
    }

    public class FilterItemsAdapter : BaseListAdapter<FilterVM.FilterItem>
    {
        public FilterItemsAdapter(Activity context, List<FilterVM.FilterItem> items) : base(Resource.Layout.list_item_filter, context, items) { }

        /// <summary>
        /// Called with each item and its row view. It binds the item's state and attaches handlers
        /// to that view.
        /// </summary>
        protected override void GetView(FilterVM.FilterItem item, View convertView)
        {
            LinearLayout layoutFilter = convertView.FindViewById<LinearLayout>(Resource.Id.layoutFilter);
            AppCompatCheckBox chkFilter = convertView.FindViewById<AppCompatCheckBox>(Resource.Id.chkFilter);

            ItemsControl names = convertView.FindViewById<ItemsControl>(Resource.Id.names);
            // Each filter row gets its own adapter over that item's calendar names.
            names.Adapter = new FilterCalendarNamesAdapter(MainActivity.Instance, item.Names);

            // This is set before this call attaches its CheckedChange handler, so restoring the
            // saved state does not call OnFilterCommand through that handler.
            chkFilter.Checked = item.IsChecked;

            var color = item.Color.ToPlatformColor();
            // ButtonTintList exists from API 21 (Lollipop). Older devices use the AppCompat
            // support tint property instead.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop)
            {
                chkFilter.ButtonTintList = Android.Content.Res.ColorStateList.ValueOf(color);
            }
            else
            {
                chkFilter.SupportButtonTintList = Android.Content.Res.ColorStateList.ValueOf(color);
            }

            layoutFilter.Click += delegate (object sender, EventArgs e)
            {
                // Toggling here raises CheckedChange, so a tap anywhere on the row ends in the
                // same OnFilterCommand call as a tap on the box.
                chkFilter.Checked = !chkFilter.Checked;
            };

            chkFilter.CheckedChange += delegate (object sender, global::Android.Widget.CompoundButton.CheckedChangeEventArgs e)
            {
                item.OnFilterCommand(e.IsChecked);
            };

        }
    }

    public class FilterCalendarNamesAdapter : BaseListAdapter<string>
    {
        public FilterCalendarNamesAdapter(Activity context, List<string> items) : base(Resource.Layout.list_item_filter_calendar_name, context, items) { }

        /// <summary>
        /// Only sets the name text and attaches no handlers.
        /// </summary>
        protected override void GetView(string item, View convertView)
        {
            TextView tvName = convertView.FindViewById<TextView>(Resource.Id.tvName);
            tvName.Text = item;
        }
    }
}
