/*
 * Shows the colour list as a dialog fragment with a toolbar title, highlights the row whose colour
 * equals the selection it was given, and reports a tapped row back through a callback. The
 * constructor only stores the title, items, selected colour and callback in fields. OnCreateDialog
 * removes the platform title bar, and OnCreateView inflates the layout, sets the toolbar title and
 * connects the nested ColorListAdapter to the list. A tap dismisses the dialog and then hands the
 * chosen ColorVM to the callback. ColorListAdapter paints each row with its colour as a rounded
 * background behind its label, and it gives the selected row an extra highlight.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;
using BraneLin.Apps.Common.DependencyServices;
using AndroidX.Fragment.App;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;
using PrideTia.Apps.Native.Droid;
using BraneLin.Apps.Common.ExceptionHandling;
using ColorVM = PrideTia.Apps.ViewModels.Common.ColorVM;
using Color = BraneLin.Apps.Common.Drawing.Color;
using BraneLin.Apps.Common.Drawing;
using PrideTia.Apps.Native.Droid.Util;
using Android.Graphics.Drawables;
using AndroidX.AppCompat.Widget;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Controls;

public class ButtonColorPickerDialogFragment : DialogFragment
    {
        private ColorListAdapter adapter;
        private string title;
        private List<ColorVM> items;
        private Color selectedColor;
        private Action<ColorVM> onColorSelected;

        public ButtonColorPickerDialogFragment(string title, List<ColorVM> items, Color selectedColor, Action<ColorVM> onColorSelected)
        {
            this.title = title;
            this.items = items;
            this.selectedColor = selectedColor;
            this.onColorSelected = onColorSelected;
        }

        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            try
            {
                Dialog dialog = base.OnCreateDialog(savedInstanceState);
                // The window title is hidden because the layout's own toolbar shows the title.
                dialog.Window.RequestFeature(WindowFeatures.NoTitle);
                return dialog;
            }
            catch (Exception ex)
            {
                // The error is reported and then rethrown, because the method has no dialog to
                // return after a failure.
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                throw;
            }
        }

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            Android.Views.View view = null;
            try
            {
                view = inflater.Inflate(_Microsoft.Android.Resource.Designer.Resource.Layout.DialogButtonColorPicker, container, false);
                Toolbar toolbar = view.FindViewById<Toolbar>(_Microsoft.Android.Resource.Designer.Resource.Id.toolbar);
                toolbar.SetTitleTextColor((int)Android.Graphics.Color.White);
                toolbar.Title = title;

                var listView = view.FindViewById<ListView>(_Microsoft.Android.Resource.Designer.Resource.Id.colorListView);
                var mainActivity = XDependencyService.Get<IMainActivityAccessor>().MainActivity;
                adapter = new ColorListAdapter(mainActivity, items);
                // FindIndex uses Color.Equals, so only an exact colour match is highlighted. With
                // no match the index is -1, and no row equals it in GetView.
                var selectedIndex = items.FindIndex(i => i.Value.Equals(selectedColor));
                adapter.SelectedItemPosition = selectedIndex;
                listView.Adapter = adapter;
                listView.ItemClick += ListView_ItemClick;
                // No scroll is requested when the match is the first row or there is no match,
                // since only indexes above zero reach SetSelection.
                if (selectedIndex > 0)
                    listView.SetSelection(selectedIndex);

                // Cancelable lets a back press or an outside tap close the dialog without calling
                // the callback.
                Cancelable = true;
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }


            return view;
        }

        protected void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                // The item is read before Dismiss so the adapter is still in use when it is read.
                // The callback runs after the dismiss, so the caller sees the dialog already
                // closing.
                var colorVM = adapter[e.Position];
                Dismiss();
                onColorSelected?.Invoke(colorVM);
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                return;
            }
        }

        public class ColorListAdapter : BaseListAdapter<ColorVM>
        {
            /// <summary>
            /// The highlight colour is read once when the adapter is built and is reused for every
            /// row.
            /// </summary>
            private Android.Graphics.Color selectionColor;

            public ColorListAdapter(Android.App.Activity context, List<ColorVM> items)
                : base(_Microsoft.Android.Resource.Designer.Resource.Layout.list_color_item, context, items)
            {
                selectionColor = ColorHelper.GetSelectionBackgroundColor();
            }

            public override Android.Views.View GetView(int position, Android.Views.View convertView, ViewGroup parent)
            {
                convertView = base.GetView(position, convertView, parent);
                // Rows may be recycled views that were highlighted before, so every row that is
                // not selected is set back to transparent. Otherwise an old highlight would appear
                // on a different row.
                Android.Graphics.Color backgroundColor = position == selectedItemPosition ? selectionColor : Android.Graphics.Color.Transparent;
                convertView.SetBackgroundColor(backgroundColor);
                return convertView;
            }

            protected override void GetView(ColorVM item, Android.Views.View convertView)
            {
                var txtView = convertView.FindViewById<TextView>(_Microsoft.Android.Resource.Designer.Resource.Id.txtColor);
                txtView.Text = item.Text;

                txtView.SetTextColor(ColorHelper.GetPrimaryTextColor());

                var shape = new GradientDrawable();
                // ToArgb gives the packed colour value that GradientDrawable.SetColor expects.
                shape.SetColor(item.Value.ToArgb()); // This will be the background color
                shape.SetCornerRadius(PixelHelper.DipToPixels(4));
                // The rounded 4dp colour fill is set on the label itself, so the colour sits
                // behind the label text. The row background from the other GetView shows only
                // where the label does not cover the row.
                txtView.SetBackgroundDrawableExt(shape);
            }

        }
    }
