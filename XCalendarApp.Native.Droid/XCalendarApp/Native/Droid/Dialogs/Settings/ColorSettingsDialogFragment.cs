/*
 * Shows the color settings dialog. One spinner picks the birthday color, and a nested list shows
 * each account with a color spinner for each of its calendars. Every spinner uses a
 * ColorSpinnerAdapter over the same AllCalendarColors list, so a spinner position is an index into
 * that list and is turned back into a category before it reaches a view model. AccountListAdapter
 * builds a CalendarListAdapter for each account row, and that adapter builds a ColorSpinnerAdapter
 * for each calendar row. Each ColorSpinnerAdapter also keeps the selected position itself so its
 * drop-down can highlight the current color.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.UI.Droid.Util;
using PrideTia.Apps.Native.Droid.Dialogs;
using PrideTia.Apps.Native.Droid.Util;
using XCalendarApp.Common;
using XCalendarApp.Native.Droid.Views.Main;
using XCalendarApp.ViewModels;
using XCalendarApp.ViewModels.Dialogs.Settings;
using XCalendarApp.ViewModels.Extensions;

namespace XCalendarApp.Native.Droid.Dialogs.Settings
{
    public class ColorSettingsDialogFragment : DialogFragmentBase<ColorSettingsDialogVM>
    {
        #region fields

        /// <summary>
        /// Kept as a field so the birthday selection handler can update the highlighted position on
        /// this same adapter.
        /// </summary>
        private ColorSpinnerAdapter? birthdayColorSpinnerAdapter;

        #endregion

        #region constructor

        public ColorSettingsDialogFragment() : base(Resource.Layout.ColorSettingsDialog, true, false)
        {
        }

        #endregion

        #region methods

        public override void OnCreateView()
        {
            try
            {
                Spinner cStrBirthdayColor = layout.FindViewById<Spinner>(Resource.Id.ccStrBirthdayColor)!;
                global::Controls.ItemsControl cRlAccountList = layout.FindViewById<global::Controls.ItemsControl>(Resource.Id.ccRlAccountList)!;


                #region Birthday settings

                // The birthday spinner shows the same birthday text on every entry, with each
                // entry drawn on its own color.
                birthdayColorSpinnerAdapter = new ColorSpinnerAdapter(MainActivity, ViewModel.AllCalendarColors, ViewModel.BirthdayText, ViewModel.AppointmentTextColor.ToPlatformColor());
                cStrBirthdayColor.Adapter = birthdayColorSpinnerAdapter;

                // The stored color is found by value in the shared list. The same index goes to
                // the adapter for the drop-down highlight and to the spinner for the shown item,
                // so the two agree.
                int cPos = ViewModel.AllCalendarColors.FindIndex(cc => cc.Color == ViewModel.SelectedBirthdayColor);
                birthdayColorSpinnerAdapter.SelectedItemPosition = cPos;
                cStrBirthdayColor.SetSelection(cPos);
                cStrBirthdayColor.ItemSelected += ColorSpinner_BirthdayColorSelected;

                #endregion

                #region Account list settings

                // The account list gets the shared color list, so every nested calendar spinner
                // indexes the same entries as the birthday spinner.
                AccountListAdapter cLa = new AccountListAdapter(MainActivity, ViewModel.Accounts, ViewModel.AppointmentTextColor.ToPlatformColor(), ViewModel.AllCalendarColors);
                cRlAccountList.Adapter = cLa;

                #endregion
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }


        /// <summary>
        /// Runs when a birthday color is picked. e.Position indexes AllCalendarColors because the
        /// adapter was built over that list, so position 2 sends the third category to the view
        /// model command. The adapter's position is set first so the next drop-down highlights the
        /// new choice.
        /// </summary>
        private void ColorSpinner_BirthdayColorSelected(object? sender, AdapterView.ItemSelectedEventArgs e)
        {
            try
            {
                birthdayColorSpinnerAdapter!.SelectedItemPosition = e.Position;

                ColorSettingsDialogVM.ColorSettingsCategoryVM cCategory = ViewModel.AllCalendarColors[e.Position];
                ViewModel.OnBirthdayColorSelectedCommand(cCategory);
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        #endregion

        #region events

        #region BirthdayColorSpinner with Spinner Adapter

        /// <summary>
        /// Renders calendar colors for a spinner. The closed view and each drop-down entry show the
        /// same label text painted on the item's color, and the entry at SelectedItemPosition gets
        /// the selection background.
        /// </summary>
        public class ColorSpinnerAdapter : PrideTia.Apps.Native.Droid.Util.BaseListAdapter<ColorSettingsDialogVM.ColorSettingsCategoryVM>
        {
            #region fields

            private string text;
            private Color textColor;
            private Color selectionColor;

            #endregion

            #region constructor

            public ColorSpinnerAdapter(Activity context, List<ColorSettingsDialogVM.ColorSettingsCategoryVM> items, string text, Color textColor) : base(Resource.Layout.ColorSettingsListItem, context, items)
            {
                this.text = text;
                this.textColor = textColor;
                selectionColor = ColorHelper.GetSelectionBackgroundColor();
            }

            #endregion

            #region methods

            /// <summary>
            /// The base class creates or reuses the row. The background is then set on every call,
            /// because a reused row may still carry the highlight from another position.
            /// </summary>
            public override View GetDropDownView(int position, View? convertView, ViewGroup parent)
            {
                convertView = base.GetDropDownView(position, convertView, parent);

                convertView!.SetBackgroundColor(position == SelectedItemPosition ? selectionColor : Color.Transparent);


                // Only a LinearLayout root gets 8 dip padding on all sides; other roots keep their
                // layout padding.
                if (convertView is LinearLayout cLayout)
                {
                    int cPadding = PixelHelper.DipToPixels(8);
                    cLayout.SetPadding(cPadding, cPadding, cPadding, cPadding);
                }

                return convertView;
            }

            protected override void GetView(ColorSettingsDialogVM.ColorSettingsCategoryVM item, View convertView)
            {
                TextView cLbl = convertView.FindViewById<TextView>(Resource.Id.ctrLblColor)!;
                cLbl.Text = text;
                cLbl.SetTextColor(textColor!);

                // A new drawable is made for each bind, filled with the item's ARGB color and
                // rounded by 4 dip. It becomes the label background, so the text sits on the color
                // swatch.
                GradientDrawable cCircle = new GradientDrawable();
                cCircle.SetColor(item.Color.ToArgb());
                cCircle.SetCornerRadius(PixelHelper.DipToPixels(4));

                cLbl.SetBackgroundDrawableExt(cCircle);

                // Only the right padding changes, to 10 dip; the other sides keep the layout's
                // values.
                if (convertView is LinearLayout cLayout)
                {
                    int cPadding = PixelHelper.DipToPixels(8);
                    cLayout.SetPadding(cLayout.PaddingLeft, cLayout.PaddingTop, PixelHelper.DipToPixels(10), cLayout.PaddingBottom);
                }
            }

            #endregion
        }

        #endregion

        #region AccountRecordViewAdapter (Account)

        /// <summary>
        /// Binds one row per account: the account info first, then a nested list of that account's
        /// calendars.
        /// </summary>
        public class AccountListAdapter : PrideTia.Apps.Native.Droid.Util.BaseListAdapter<ColorSettingsDialogVM.ColorSettingsAccountVM>
        {
            #region fields

            private Color textColor;
            private List<ColorSettingsDialogVM.ColorSettingsCategoryVM> allCalendarColors;

            #endregion

            #region constructor

            public AccountListAdapter(Activity context, List<ColorSettingsDialogVM.ColorSettingsAccountVM> items, Color textColor, List<ColorSettingsDialogVM.ColorSettingsCategoryVM> allCalendarColors) : base(Resource.Layout.ColorSettingsAccountListItem, context, items)
            {
                this.textColor = textColor;
                this.allCalendarColors = allCalendarColors;
            }

            #endregion

            #region methods

            protected override void GetView(ColorSettingsDialogVM.ColorSettingsAccountVM item, View convertView)
            {
                convertView.SetAccountInfo(item.AccountInfo);

                global::Controls.ItemsControl cRlCalendarList = convertView.FindViewById<global::Controls.ItemsControl>(Resource.Id.ccRlCalendarList)!;

                // A new calendar adapter is built on every bind, so a reused account row shows the
                // calendars of the account now bound to it.
                CalendarListAdapter cLa = new CalendarListAdapter(Views.Main.MainActivity.Instance, item.Calendars, textColor, allCalendarColors);
                cRlCalendarList.Adapter = cLa;
            }

            #endregion
        }

        #endregion

        #region CalendarRecordViewAdapter (Calendar)

        /// <summary>
        /// Binds one row per calendar. Each row gets its own color spinner whose entries all show
        /// that calendar's name.
        /// </summary>
        public class CalendarListAdapter : PrideTia.Apps.Native.Droid.Util.BaseListAdapter<ColorSettingsDialogVM.ColorSettingsAccountVM.ColorSettingsCalendarVM>
        {
            #region fields

            private Color textColor;
            private List<ColorSettingsDialogVM.ColorSettingsCategoryVM> allCalendarColors;

            #endregion

            #region constructor

            public CalendarListAdapter(Activity context, List<ColorSettingsDialogVM.ColorSettingsAccountVM.ColorSettingsCalendarVM> items, Color textColor, List<ColorSettingsDialogVM.ColorSettingsCategoryVM> allCalendarColors) : base(Resource.Layout.ColorSettingsCalendarListItem, context, items)
            {
                this.textColor = textColor;
                this.allCalendarColors = allCalendarColors;
            }

            #endregion

            #region methods

            protected override void GetView(ColorSettingsDialogVM.ColorSettingsAccountVM.ColorSettingsCalendarVM item, View convertView)
            {
                Spinner colorSpinner = convertView.FindViewById<Spinner>(Resource.Id.ccStrCalendarColor)!;
                ColorSpinnerAdapter adapter = new ColorSpinnerAdapter(Views.Main.MainActivity.Instance, allCalendarColors, item.CalendarName, textColor);
                colorSpinner.Adapter = adapter;

                // The calendar's current color is matched by CategoryID, while the birthday
                // spinner matches by Color value.
                int pos = allCalendarColors.FindIndex(cc => cc.CategoryID == item.CategoryID);
                adapter.SelectedItemPosition = pos;
                colorSpinner.SetSelection(pos);
                // The handler captures this row's adapter and item. A pick updates that calendar's
                // highlight and passes the category at the picked index of the shared list to that
                // calendar's view model.
                colorSpinner.ItemSelected += (object? sender, AdapterView.ItemSelectedEventArgs e) =>
                {
                    try
                    {
                        adapter.SelectedItemPosition = e.Position;

                        ColorSettingsDialogVM.ColorSettingsCategoryVM cCategory = allCalendarColors[e.Position];
                        item.OnCalendarCategorySelectedCommand(cCategory);
                    }
                    catch (Exception cex)
                    {
                        GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
                    }
                };
            }

            #endregion
        }

        #endregion

        #endregion
    }
}
