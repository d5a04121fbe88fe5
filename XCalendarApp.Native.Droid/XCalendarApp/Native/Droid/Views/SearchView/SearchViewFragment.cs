/*
 * Search screen that turns typing and tab choice into search text and a future/past flag on the
 * search view model, and shows whatever results the view model publishes. OnCreateView inflates
 * the layout, colors the title, search box and tabs, fills the list if results already exist, and
 * then subscribes the handlers. The view model answers by raising PropertyChanged: a Results
 * change swaps in a new list adapter, and a ResultsText change updates the label and shows or
 * hides it. Tapping a row hides the keyboard, records the row view as MainActivity's last anchor
 * and runs that result's select command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.UI.Droid.Util;
using Google.Android.Material.Tabs;
using PrideTia.Apps.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.Main;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Views.SearchView;

namespace XCalendarApp.Native.Droid.Views.SearchView
{
    public class SearchViewFragment : ContentViewFragmentBase<SearchVM>
    {
       public SearchViewFragment(SearchVM searchVM) : base(searchVM)
       {
       }

        private EditText txtSearch;
        private TabLayout tabSearch;
        private TextView txtTitle;

        private ListView searchResults;
        private TextView lblResultsText;
        private SearchResultAdapter adapter;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            try
            {
                // load layout
                View view = inflater.Inflate(SearchViewResources.Layout.SearchViewFragment, container, false);

                // get triggers
                txtTitle = view.FindViewById<TextView>(SearchViewResources.Title.Id);
                txtSearch = view.FindViewById<EditText>(SearchViewResources.Search.Id);
                tabSearch = view.FindViewById<TabLayout>(SearchViewResources.Tab.Id);
                searchResults = view.FindViewById<ListView>(SearchViewResources.List.Id);
                lblResultsText = view.FindViewById<TextView>(SearchViewResources.ResultsText.Id);

                // colors
                Android.Graphics.Color headerTextColor = SearchVM.HeaderTextColor.ToPlatformColor();
                Android.Graphics.Color chromeTextColor = SearchVM.ChromeTextColor.ToPlatformColor();
                Android.Graphics.Color chromeBackgroundColor = SearchVM.ChromeBackgroundColor.ToPlatformColor();

                // set ui
                this.txtTitle.Text = ViewModel.Title;
                this.txtTitle.SetTextColor(headerTextColor);

                this.lblResultsText.Text = ViewModel.ResultsText;
                this.lblResultsText.SetTextColor(headerTextColor);
                // The label's visibility follows whether ResultsText has content, so an empty or
                // null text is passed to ToVisibility as false.
                this.lblResultsText.Visibility = (!string.IsNullOrEmpty(ViewModel.ResultsText)).ToVisibility();

                this.txtSearch.BackgroundTintList = ColorStateList.ValueOf(chromeBackgroundColor);
                this.txtSearch.SetTextColor(chromeTextColor);
                // The hint reuses the chrome text color with alpha 128, so it reads fainter than
                // typed text.
                this.txtSearch.SetHintTextColor(chromeTextColor.WithAlpha(128));

                // tabs
                TabLayout.Tab tab = tabSearch.NewTab().SetText(ViewModel.FutureTabTitle);
                // Tab order matters: the future tab is added first and sits at position 0, which
                // TabSearch_TabSelected maps to Future = true, and the past tab is at position 1.
                tabSearch.AddTab(tab);
                TabLayout.Tab tab2 = tabSearch.NewTab().SetText(ViewModel.PastTabTitle);
                tabSearch.AddTab(tab2);

                this.tabSearch.TabGravity = TabLayout.GravityFill;
                var resultsTabTextColor = headerTextColor.ToArgb();
                // Unselected tabs use the header color at alpha 179, while the selected tab and
                // its indicator use the full header color.
                this.tabSearch.SetTabTextColors(headerTextColor.WithAlpha(179).ToArgb(), resultsTabTextColor);
                this.tabSearch.SetSelectedTabIndicatorColor(resultsTabTextColor);

                // results already held by the view model
                if (ViewModel.Results != null)
                {
                    // When Results is null, no adapter is created here, and the list stays empty
                    // until a Results change builds one.
                    this.adapter = new SearchResultAdapter(MainActivity.Instance, ViewModel.Results);
                    this.searchResults.Adapter = this.adapter;
                }

                // bind event handling
                this.txtSearch.TextChanged += TxtSearch_TextChanged;
                this.tabSearch.TabSelected += TabSearch_TabSelected;
                this.searchResults.ItemClick += SearchResults_ItemClick;
                ViewModel.PropertyChanged += ViewModel_PropertyChanged;

                // done
                return view;
            }
            catch (Exception exc)
            {
                // A failure anywhere while building the view goes to the global handler, and null
                // is returned in place of the view.
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
                return null;
            }
        }

       
         void TabSearch_TabSelected(object sender, TabLayout.TabSelectedEventArgs e)
         {
             try
             {
                // Position 0 is the future tab, and any other position, here the past tab at 1,
                // sets Future to false.
                bool isTabFuture = e.Tab.Position == 0;
                ViewModel.Future = isTabFuture;
             }
             catch (Exception exc)
             {
                 GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
             }
         }

        void TxtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // Every text change pushes the whole current text to the view model; nothing here
                // waits for typing to pause.
                ViewModel.SearchText = txtSearch.Text;
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }

        void SearchResults_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                MainActivity.Instance.HideKeyboard();
                // The tapped row is stored as the last anchor before the select command runs, so
                // it is already set during that command.
                MainActivity.Instance.LastAnchor = e.View;
                // e.Position indexes the current adapter, which is always built from the most
                // recently received Results list.
                CalendarItemBase selectedResult = this.adapter[e.Position];
                selectedResult.OnSelectCommand();
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }

        void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                switch (e.PropertyName)
                {
                    // A new Results list replaces the adapter entirely instead of refreshing the
                    // old one, so the positions used in item clicks refer to the newest list.
                    case "Results":
                        // new adapter
                        this.adapter = new SearchResultAdapter(MainActivity.Instance, ViewModel.Results);
                        this.searchResults.Adapter = this.adapter;
                        break;
                    case "ResultsText":
                        // results text
                        lblResultsText.Text = ViewModel.ResultsText;
                        lblResultsText.Visibility = (!string.IsNullOrEmpty(ViewModel.ResultsText)).ToVisibility();
                        break;
                    // Other property changes are ignored because nothing else on this screen is
                    // bound to the view model.
                    default:
                        // ignore
                        break;
                }
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }

        /// <summary>
        /// List adapter for search results: each row shows the result text, date and location on a
        /// background drawn from the result's color and RSVP status.
        /// </summary>
        public class SearchResultAdapter : BaseListAdapter<SearchVM.SearchResultVM>
        {
            public SearchResultAdapter(Activity context, List<SearchVM.SearchResultVM> items) : base(SearchViewResources.Layout.SearchViewItem, context, items)
            {
                // Colors are worked out once per adapter because every row uses the same
                // appointment text color; ColorHelper derives the secondary color used for date
                // and location from it.
                primaryTextColor = CalendarItemBase.AppointmentTextColor.ToPlatformColor();
                secondaryTextColor = ColorHelper.GetSecondaryTextColor(CalendarItemBase.AppointmentTextColor.ToPlatformColor());
            }

            Android.Graphics.Color primaryTextColor;
            Android.Graphics.Color secondaryTextColor;

            /// <summary>
            /// Every field, color and background is set on each call, so nothing depends on what
            /// the row view showed before.
            /// </summary>
            protected override void GetView(SearchVM.SearchResultVM item, View convertView)
            {
                // load ui
                convertView.FindViewById<TextView>(SearchViewResources.SearchItem.Id).Text = item.Text;
                convertView.FindViewById<TextView>(SearchViewResources.SearchItem.Id).SetTextColor(primaryTextColor);

                convertView.FindViewById<TextView>(SearchViewResources.ItemDate.Id).Text = item.Date;
                convertView.FindViewById<TextView>(SearchViewResources.ItemDate.Id).SetTextColor(secondaryTextColor);

                convertView.FindViewById<TextView>(SearchViewResources.ItemLocation.Id).Text = item.Location;
                convertView.FindViewById<TextView>(SearchViewResources.ItemLocation.Id).SetTextColor(secondaryTextColor);

                // color
                Android.Graphics.Drawables.Drawable drawable = CalendarItemButtonHelper.GetDrawable(item.Color, item.RsvpStatus);
                // The drawable depends on both color and RSVP status, so two results with the same
                // color can still look different.
                convertView.SetBackgroundDrawableExt(drawable);
            }
        }
    }
}
