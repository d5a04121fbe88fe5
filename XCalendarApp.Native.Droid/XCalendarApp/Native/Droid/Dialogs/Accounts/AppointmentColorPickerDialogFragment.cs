/*
 * Shows the appointment colors as a list in a titleless dialog and lets the user pick one. The
 * AppointmentColorPickerVM comes in through the constructor. OnCreateView builds the list from
 * ViewModel.Colors with the nested adapter and highlights ViewModel.SelectedColorPosition. A tap
 * looks up the tapped color's view model by position and calls its select command, and the view
 * model decides what follows. Each Android callback sends exceptions to the global fatal handler.
 */
namespace XCalendarApp.Native.Droid.Dialogs.Accounts {
    using Android.Graphics.Drawables;
    using Android.OS;
    using Android.Views;
    using Android.Widget;
    using AndroidX.AppCompat.Widget;
    using AndroidX.Fragment.App;
    using BraneLin.Apps.Common.ExceptionHandling;
    using BraneLin.Apps.UI.Droid.Util;
    using Common;
    using Native.Droid.Util;
    using PrideTia.Apps.Native.Droid.Util;
    using System;
    using System.Collections.Generic;
    using XCalendarApp.Native.Droid.Views.Main;
    using ViewModels.Views.AppointmentView;

    public class AppointmentColorPickerDialogFragment : DialogFragment {

        private AppointmentColorListAdapter adapter;

        public AppointmentColorPickerVM ViewModel {get; private set;}

        public AppointmentColorPickerDialogFragment(AppointmentColorPickerVM vm) {
            ViewModel = vm;
        }

        public override Android.App.Dialog OnCreateDialog(Bundle savedInstanceState) {
            try {
                Android.App.Dialog dlg = base.OnCreateDialog(savedInstanceState);
                // The title feature must be removed before the dialog gets its content, so this
                // runs right after the base creates the dialog.
                dlg.Window.RequestFeature(WindowFeatures.NoTitle);
                return dlg;
            } catch(Exception ex) {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, nameof(OnCreateDialog));
                // Rethrows after reporting because the method has no sensible dialog to return.
                throw;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            // If inflation or binding fails, the fatal handler runs and this method still returns
            // whatever was assigned, possibly null.
            View layout = null;
            try {
                layout = inflater.Inflate(Resource.Layout.AppointmentColorPickerDialog, container, false);

                AndroidX.AppCompat.Widget.Toolbar toolbar = layout.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
                toolbar.SetTitleTextColor((int)Android.Graphics.Color.White);
                toolbar.Title = Localizer.GetString("titleAppointmentColor");

                ListView lvColors = layout.FindViewById<ListView>(Resource.Id.lvColors);
                // Uses MainActivity.Instance as the inflation context, so the main activity must
                // exist when the dialog opens.
                adapter = new AppointmentColorListAdapter(MainActivity.Instance, ViewModel.Colors);
                adapter.SelectedItemPosition = ViewModel.SelectedColorPosition;
                lvColors.Adapter = adapter;
                lvColors.ItemClick += ListView_ItemClick;

                // Lets Back or a tap outside the dialog dismiss it.
                Cancelable = true;
            } catch(Exception ex) {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, nameof(OnCreateView));
            }
            return layout;
        }

        protected void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e) {
            try {
                var pos = e.Position;
                // The row position maps directly to an index in ViewModel.Colors, because the
                // adapter wraps that list.
                AppointmentColorPickerVM.AppointmentColorVM item = adapter[pos];
                item.OnSelectCommand();
            } catch(Exception ex) {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, nameof(ListView_ItemClick));
            }
        }


        public class AppointmentColorListAdapter : BaseListAdapter<AppointmentColorPickerVM.AppointmentColorVM> {

            private Android.Graphics.Color selectionColor;

            public AppointmentColorListAdapter(Android.App.Activity context, List<AppointmentColorPickerVM.AppointmentColorVM> items) : base(Resource.Layout.AppointmentColor, context, items) {
                selectionColor = ColorHelper.GetSelectionBackgroundColor();
            }

            public override View GetView(int position, View convertView, ViewGroup parent) {
                convertView = base.GetView(position, convertView, parent);
                // Every row's background is set explicitly, including transparent, because a
                // recycled row keeps its old background. For example, with SelectedItemPosition 2,
                // the third row is tinted and all others are cleared.
                convertView.SetBackgroundColor((position == selectedItemPosition) ? selectionColor : Android.Graphics.Color.Transparent);
                return convertView;
            }

            protected override void GetView(AppointmentColorPickerVM.AppointmentColorVM item, View convertView) {
                TextView txtColorName = convertView.FindViewById<TextView>(Resource.Id.txtColorName);

                txtColorName.Text = item.Name;
                txtColorName.SetTextColor(item.TextColor.ToPlatformColor());
                GradientDrawable drawable = new GradientDrawable();
                drawable.SetColor(item.Color.ToArgb());
                // Each swatch is a rounded rectangle with a 4 dp corner radius converted to
                // pixels, filled with the item's color behind its name.
                drawable.SetCornerRadius(PixelHelper.DipToPixels(4));
                txtColorName.SetBackgroundDrawableExt(drawable);
            }
        }
    }
}
