/*
 * Settings spinner adapter whose closed spinner shows a fixed title above the selected item's
 * ToString text. Its open dropdown lists each item's text and highlights the selected position. It
 * overrides both view methods directly instead of using the base row binding.
 */
using Android.Widget;
using Android.App;
using Android.Views;
using Android.Util;
using Java.Lang;
using System;
using System.Collections.Generic;
using Android.Graphics.Drawables;
using Android.Graphics;

namespace PrideTia.Apps.Native.Droid.Util
{
    public class SettingsStringSpinnerAdapter<T> : BaseListAdapter<T>
        where T : class
    {
        private string title;

        private Color selectionColor;

        public SettingsStringSpinnerAdapter(Activity context, List<T> items, string title)
            : base(Android.Resource.Layout.SimpleSpinnerDropDownItem, context, items)
        {
            this.title = title;
            selectionColor = ColorHelper.GetSelectionBackgroundColor();
        }

        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            var item = items[position];

            if (convertView == null)
            {
                // A recycled row is reused when one is given; otherwise the platform's simple
                // dropdown item layout is inflated.
                convertView = context.LayoutInflater.Inflate(Android.Resource.Layout.SimpleSpinnerDropDownItem, parent, false);
            }

            string str = item.ToString();

            //text
            var textView = convertView.FindViewById<TextView>(Android.Resource.Id.Text1);
            textView.Text = str;

            // Minimum height is 48 dp; at density 2.0 that is (int)(48*2+0.5) = 96 pixels.
            convertView.SetMinimumHeight(PixelHelper.DipToPixels(48));

            // The background is set on every call, including Transparent, so a recycled row that
            // was highlighted does not keep the color.
            convertView.SetBackgroundColor(position == selectedItemPosition ? selectionColor : Color.Transparent);

            return convertView;

        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = items[position];

            // A new two-line layout is inflated on every call, with the title in text1 and the
            // item's text in text2.
            convertView = context.LayoutInflater.Inflate(Android.Resource.Layout.SimpleListItem2, parent, false);

            string itemText = item.ToString();

            var titleView = convertView.FindViewById<TextView>(Android.Resource.Id.Text1);

            titleView.Text = title;
            titleView.SetTextSize(ComplexUnitType.Sp, 16);

            var valueView = convertView.FindViewById<TextView>(Android.Resource.Id.Text2);

            valueView.Text = itemText;
            valueView.SetTextAppearanceExt(context, Android.Resource.Attribute.TextAppearanceListItemSecondary);
            valueView.SetTextColor(ColorHelper.GetTertiaryTextColor());

            convertView.SetPadding(PixelHelper.DipToPixels(4),  0, PixelHelper.DipToPixels(4), 0);

            return convertView;
        }

        /// <summary>
        /// Left empty because both view methods are overridden, so the base GetView never reaches
        /// this hook.
        /// </summary>
        protected override void GetView(T item, View convertView)
        {
            
        }
    }
}
