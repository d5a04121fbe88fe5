/*
 * Spinner adapter for choosing a calendar from CalendarVM items. Each row shows the calendar name,
 * account name and account-type logo; a null item stands for "no calendar" and shows localized
 * placeholder text. The drop-down rows also show the calendar's color as a tinted image, mark the
 * selected position with the selection color and get a 64 dp minimum height. Left padding follows
 * the spinner's enabled state, so the closed spinner lines up with other form fields.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.Res;
using Android.Graphics;
using Android.Widget;
using BraneLin.Apps.Common;
using BraneLin.Apps.UI.Droid.Util;
using PrideTia.Apps.Native.Droid.Util;
using XCalendarApp.Common;
using XCalendarApp.ViewModels.Common;

namespace XCalendarApp.Native.Droid.Util
{
    public class CalendarSpinnerAdapter : BaseListAdapter<CalendarVM>
    {
        private Spinner spinner;
        private Color selectionColor;
        public CalendarSpinnerAdapter(Spinner spinner, Activity context, List<CalendarVM> items) : base(Resource.Layout.CalendarSpinnerItem, context, items)
        {
            this.spinner = spinner;
            this.selectionColor = ColorHelper.GetSelectionBackgroundColor();
        }

        public override Android.Views.View GetDropDownView(int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
        {
            // The drop-down row starts from the base row view, and the lines below then add the
            // parts that only the open list shows.
            convertView = base.GetView(position, convertView, parent);

            var item = this[position];

            if (item != null)
            {
                var colorService = convertView.FindViewById<ImageView>(Resource.Id.colorService);
                // The color image is tinted with the calendar's own color, so one image serves
                // every calendar.
                colorService.ImageTintList = ColorStateList.ValueOf(item.CalendarColor.ToPlatformColor());

                // The item-level GetView hides the color image, so it is made visible again here
                // for the open list only.
                convertView.FindViewById<ImageView>(Resource.Id.accountTypeLogo).Visibility = Android.Views.ViewStates.Visible;
                convertView.FindViewById<ImageView>(Resource.Id.colorService).Visibility = Android.Views.ViewStates.Visible;
            }

            // Only the row at the adapter's selected position gets the selection background; the
            // others are made transparent, which also resets reused views.
            convertView.SetBackgroundColor(position == this.selectedItemPosition ? selectionColor : Color.Transparent);

            // 64 dp is converted to pixels for the current screen density.
            convertView.SetMinimumHeight(PixelHelper.DipToPixels(64));

            return convertView;
        }

        protected override void GetView(CalendarVM item, Android.Views.View convertView)
        {
            if(item != null)
            {
                convertView.FindViewById<TextView>(Resource.Id.calendarName).Text = item.CalendarName;
                convertView.FindViewById<TextView>(Resource.Id.label).Text = item.AccountName;

                convertView.FindViewById<ImageView>(Resource.Id.accountTypeLogo).SetBackgroundResource(AccountTypeLogoHelper.ConvertAccountTypeToResId(item.AccountType));
                convertView.FindViewById<ImageView>(Resource.Id.colorService).Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                // A null item is the "None" choice, prompting the user to select a calendar.
                convertView.FindViewById<TextView>(Resource.Id.calendarName).Text = Localizer.GetString("None");
                convertView.FindViewById<TextView>(Resource.Id.label).Text = Localizer.GetString("SelectCalendar");
                
                convertView.FindViewById<ImageView>(Resource.Id.accountTypeLogo).Visibility = Android.Views.ViewStates.Gone;

                convertView.FindViewById<Android.Views.View>(Resource.Id.colorService).Visibility = Android.Views.ViewStates.Gone;
            }

            // Enabled and disabled fields use different left padding constants, so the row follows
            // the spinner's current enabled state.
            int paddingLeft = spinner.Enabled ? PrideTia.Apps.Native.Droid.LayoutManagerBase.FieldPaddingEnabled : PrideTia.Apps.Native.Droid.LayoutManagerBase.FieldPaddingDisabled;
            convertView.SetPadding(paddingLeft,             convertView.PaddingTop, convertView.PaddingRight, convertView.PaddingBottom);
        }
    }
}
