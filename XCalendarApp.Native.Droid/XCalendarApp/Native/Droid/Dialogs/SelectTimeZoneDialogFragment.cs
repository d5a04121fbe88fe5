/*
 * Shows a searchable list of time zones from the view model, highlights the view model's selected
 * index, and sends search text and row taps back to the view model. OnCreateView connects the
 * ListView, the SearchView and the adapter. Typing calls OnFilterCommand. Whenever the view model
 * reports a new List, a fresh adapter is built over it. A tap calls OnSelectCommand on the item at
 * that position in the adapter currently set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.Native.Droid.Dialogs;
using PrideTia.Apps.Native.Droid.Util;
using XCalendarApp.ViewModels.Common;
using SearchView = AndroidX.AppCompat.Widget.SearchView;

namespace XCalendarApp.Native.Droid.Dialogs
{
    public class SelectTimeZoneDialogFragment : DialogFragmentBase<SelectTimeZoneDialogVM>
    {
        ListView timeZonesListView;

        /// <summary>
        /// This field is replaced whenever the view model's List changes, so ListView_ItemClick
        /// always indexes the adapter that is on screen.
        /// </summary>
        TimeZoneListAdapter adapter;

        public SelectTimeZoneDialogFragment() : base(Resource.Layout.dialog_select_timezone, true, false)
        {
        }

        public override void OnCreateView()
        {
            try
            {
                timeZonesListView = layout.FindViewById<ListView>(Resource.Id.timeZonesListView);

                var searchTimezone = layout.FindViewById<SearchView>(Resource.Id.searchTimezone);
                searchTimezone.QueryTextChange += SearchTimezone_QueryTextChange;

                adapter = new TimeZoneListAdapter(MainActivity, ViewModel.List);
                timeZonesListView.Adapter = adapter;

                // A negative SelectedIndex means nothing is preselected, so no row is highlighted
                // or scrolled to. Otherwise the row is both highlighted through the adapter and
                // scrolled into view.
                var pos = ViewModel.SelectedIndex;
                if (pos >= 0)
                {
                    adapter.SelectedItemPosition = pos;
                    timeZonesListView.SetSelection(pos);
                }

                timeZonesListView.ItemClick += ListView_ItemClick;

                // Subscribed only after the first adapter is in place, because the handler
                // replaces that adapter and its field.
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewModel.List))
            {
                adapter = new TimeZoneListAdapter(MainActivity, ViewModel.List);
                timeZonesListView.Adapter = adapter;
            }
        }

        void SearchTimezone_QueryTextChange(object sender, SearchView.QueryTextChangeEventArgs e)
        {
            try
            {
                ViewModel.OnFilterCommand(e.NewText);
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        protected void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                // e.Position indexes the list of the adapter currently set, which is the latest
                // List the view model reported.
                adapter[e.Position].OnSelectCommand();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        public class TimeZoneListAdapter : BaseListAdapter<TimeZoneVM>
        {
            private Color selectionColor;

            public TimeZoneListAdapter(Activity context, List<TimeZoneVM> items) : base(Resource.Layout.list_select_timezone, context, items)
            {
                // The selection color is read once, when the adapter is built, and reused for
                // every row it draws.
                selectionColor = ColorHelper.GetSelectionBackgroundColor();
            }

            /// <summary>
            /// The background is set on every call, either to the selection color or to
            /// Transparent, because a recycled convertView may still carry the highlight from
            /// another row.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                convertView = base.GetView(position, convertView, parent);
                convertView.SetBackgroundColor(position == selectedItemPosition ? selectionColor : Color.Transparent);
                return convertView;
            }

            /// <summary>
            /// Fills the two labels of a row, with Title as the description and SubTitle as the UTC
            /// offset text.
            /// </summary>
            protected override void GetView(TimeZoneVM item, View convertView)
            {
                var lblDescption = convertView.FindViewById<TextView>(Resource.Id.lblDescription);
                lblDescption.Text = item.Title;

                var lblUtcOffset = convertView.FindViewById<TextView>(Resource.Id.lblUtcOffset);
                lblUtcOffset.Text = item.SubTitle;

            }
        }
    }
}
