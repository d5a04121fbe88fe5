/*
 * Shows the appointments of one month day in a popup dialog, with buttons to add an appointment or
 * open the day view. The MonthDayPopupVM is passed in. OnCreateView binds the toolbar, the buttons
 * and a list adapter over ViewModel.CalendarItems. It also subscribes to PropertyChanged so that a
 * newly assigned CalendarItems list is pushed into the adapter. OnDestroyView removes that
 * subscription and disposes the view model, so the view model's lifetime ends with the fragment's
 * view. An item tap records the tapped row as MainActivity's LastAnchor before running that item's
 * select command.
 */
namespace XCalendarApp.Native.Droid.Dialogs.Accounts {
    using Android.Graphics.Drawables;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using AndroidX.Fragment.App;
    using BraneLin.Apps.Common.ExceptionHandling;
    using BraneLin.Apps.UI.Droid.Util;
    using Common;
    using Native.Droid.Util;
    using PrideTia.Apps.Native.Droid.Util;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using ViewModels.Views.MonthView.MonthDayPopup;
    using XCalendarApp.Native.Droid.Views;
    using XCalendarApp.Native.Droid.Views.Main;
    using XCalendarApp.ViewModels.Common;
    using XCalendarApp.ViewModels.Views.MonthView.MonthDayPopup;

    public class MonthDayPopupDialogFragment : DialogFragment {

        private AppointmentListAdapter adapter;

        public MonthDayPopupVM ViewModel { get; private set; }

        public MonthDayPopupDialogFragment(MonthDayPopupVM vm) {
            ViewModel = vm;
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) {
            try {
                Android.App.Dialog dlg = base.OnCreateDialog(savedInstanceState);
                // Must run before the dialog receives content, hence right after the base creates
                // it.
                dlg.Window.RequestFeature(WindowFeatures.NoTitle);
                return dlg;
            } catch(Exception ex) {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, nameof(OnCreateDialog));
                // Rethrows because no dialog could be returned otherwise.
                throw;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            View layout = null;
            try {
                layout = inflater.Inflate(Resource.Layout.MonthDayPopup, container, false);

                AndroidX.AppCompat.Widget.Toolbar toolbar = layout.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
                // Today's popup uses the view model's TitleColor. Any other day uses the theme's
                // primary text color.
                toolbar.SetTitleTextColor((int)(ViewModel.IsToday ? ViewModel.TitleColor.ToPlatformColor() : ColorHelper.GetPrimaryTextColor()));
                // The title is upper-cased using the current culture.
                toolbar.Title = ViewModel.Title.ToUpper();

                Button btnAddAppointment = layout.FindViewById<Button>(Resource.Id.btnAddAppointment);
                Button btnViewDay = layout.FindViewById<Button>(Resource.Id.btnViewDay);
                btnAddAppointment.Click += BtnAddAppointment_Click;
                btnViewDay.Click += BtnViewDay_Click;

                ListView lvAppointments = layout.FindViewById<ListView>(Resource.Id.lvAppointments);
                // The adapter holds the current CalendarItems list. ViewModel_PropertyChanged
                // replaces it when the view model assigns a new one.
                adapter = new AppointmentListAdapter(MainActivity.Instance, ViewModel.CalendarItems);
                lvAppointments.Adapter = adapter;
                lvAppointments.ItemClick += AppointmentListView_ItemClick;

                // Must be paired with the removal in OnDestroyView. Otherwise the view model keeps
                // calling into this fragment after its view is gone.
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;

                Cancelable = true;
            } catch(Exception ex) {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, nameof(OnCreateView));
            }
            return layout;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Only a change notification for CalendarItems itself refreshes the list. Other
            // property changes are ignored.
            if(e.PropertyName == nameof(ViewModel.CalendarItems)) {
                adapter.RefreshItems(ViewModel.CalendarItems);
            }
        }

        private void AppointmentListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e) {
            try {
                var pos = e.Position;
                MonthDayCalendarItemVM item = adapter[pos];
                // Set before the select command runs, so anything the command triggers that reads
                // LastAnchor sees this row view.
                MainActivity.Instance.LastAnchor = e.View;
                item.OnSelectCommand();
            } catch(Exception ex) {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, nameof(AppointmentListView_ItemClick));
            }
        }

        private void BtnAddAppointment_Click(object sender, EventArgs e) {
            try {
                ViewModel.OnAddCommand();
            } catch(Exception ex) {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, nameof(BtnAddAppointment_Click));
            }
        }

        private void BtnViewDay_Click(object sender, EventArgs e) {
            try {
                ViewModel.OnGotoDayCommand();
            } catch(Exception ex) {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, nameof(BtnViewDay_Click));
            }
        }

        public override void OnDestroyView() {
            try {
                base.OnDestroyView();
                // The handler is detached before Dispose, so it is gone by the time the view model
                // is torn down.
                ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
                // After this, the fragment holds a disposed view model, so it is not meant to
                // create its view again.
                ViewModel.Dispose();
            } catch(Exception ex) {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, nameof(OnDestroyView));
            }
        }

        public class AppointmentListAdapter : BaseListAdapter<MonthDayCalendarItemVM> {
            public AppointmentListAdapter(Android.App.Activity context, List<MonthDayCalendarItemVM> items) : base(Resource.Layout.MonthDayPopup_AppointmentItem, context, items) {
            }

            protected override void GetView(MonthDayCalendarItemVM calendarItem, View convertView) {
                LinearLayout layoutColor = convertView.FindViewById<LinearLayout>(Resource.Id.layoutColor);

                // Every row uses the shared AppointmentTextColor for its divider and text,
                // whatever the item's own color is.
                var platformColor = CalendarItemBase.AppointmentTextColor.ToPlatformColor();

                View viewDivider = convertView.FindViewById<View>(Resource.Id.viewDivider);
                viewDivider.SetBackgroundColor(platformColor);

                TextView txtContent = convertView.FindViewById<TextView>(Resource.Id.txtContent);
                txtContent.SetTextColor(platformColor);

                TextView txtTimeLocation = convertView.FindViewById<TextView>(Resource.Id.txtTimeLocation);
                // Secondary text color is derived from the same platform color, so time and
                // location stay in the row's palette.
                txtTimeLocation.SetTextColor(ColorHelper.GetSecondaryTextColor(platformColor));

                // The first row rounds the top corners and the last row rounds the bottom ones. A
                // single item that is both first and last gets all four corners, and middle rows
                // get none, so the rows form one rounded block.
                CornerDef corners = CornerDef.None;
                if(calendarItem.First)
                    corners |= CornerDef.TopLeft | CornerDef.TopRight;
                if(calendarItem.Last)
                    corners |= CornerDef.BottomLeft | CornerDef.BottomRight;

                // The fill color comes from the item's color combined with its RSVP status.
                var drawable = CornerBackground.GetBackground(CalendarItemColorHelper.GetColor(calendarItem.Color, calendarItem.RsvpStatus), corners);
                layoutColor.SetBackgroundDrawableExt(drawable);

                // The divider is hidden on the first row and shown above every later row.
                viewDivider.Visibility = (!calendarItem.First).ToVisibility();

                txtContent.Text = calendarItem.Text;
                txtTimeLocation.Text = calendarItem.TimeAndLocation;
                // A null or empty time-and-location string hides its line entirely.
                txtTimeLocation.Visibility = (!string.IsNullOrEmpty(calendarItem.TimeAndLocation)).ToVisibility();
            }
        }
    }
}
