/*
 * Spinner adapter that shows each item through a caller-supplied text function. Its rows are bound
 * by the base adapter's inflate-and-bind path, which both the closed view and the dropdown rows
 * share. The dropdown also highlights the row at SelectedItemPosition.
 */
using Android.Widget;
using Android.App;
using Android.Views;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.OS;
using Android.Util;
using System;
using System.Collections.Generic;

namespace PrideTia.Apps.Native.Droid.Util
{
    public class StringSpinnerAdapter<T> : BaseListAdapter<T>
        where T : class
    {
        /// <summary>
        /// Maps an item to its displayed text and is called once for each bound row.
        /// </summary>
        private Func<T, string> getString;
        private Spinner spinner;
        private Color selectionColor;

        public StringSpinnerAdapter(Spinner spinner, Activity context, List<T> items, Func<T, string> getString)
            : base(Android.Resource.Layout.SimpleSpinnerDropDownItem, context, items)
        {
            this.spinner = spinner;
            this.getString = getString;
            selectionColor = ColorHelper.GetSelectionBackgroundColor();
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            convertView = base.GetView(position, convertView, parent);

            var layout = convertView.LayoutParameters;
            layout.Height = PixelHelper.DipToPixels(40);
            convertView.LayoutParameters = layout;

            // Set on every bind so that a recycled row loses an old highlight.
            convertView.SetBackgroundColor(position == selectedItemPosition ? selectionColor : Color.Transparent);

            return convertView;
        }

        protected override void GetView(T item, View convertView)
        {
            string itemString = getString(item);

            var textView = convertView.FindViewById<TextView>(Android.Resource.Id.Text1);
            textView.Text = itemString;
            textView.SetTextColor(ColorHelper.GetPrimaryTextColor());

            // The left padding depends on whether the spinner is enabled at bind time, so a change
            // to Enabled shows only after the rows are rebound.
            var padding = spinner.Enabled ? LayoutManagerBase.FieldPaddingEnabled : LayoutManagerBase.FieldPaddingDisabled;
            textView.SetPadding(
                padding,
                textView.PaddingTop,
                PixelHelper.DipToPixels(20),
                textView.PaddingBottom);

            var layout = convertView.LayoutParameters;
            // Row height is 40 dp; the layout params object is assigned back so the change is
            // applied to the view.
            layout.Height = PixelHelper.DipToPixels(40);
            convertView.LayoutParameters = layout;
        }
    }
}
