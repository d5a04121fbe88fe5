/*
 * Shows the emoji picker as a toolbar above tabs and a swipe pager, with one tab and one page for
 * each emoji group of the view model. Tabs and pages are both built in ViewModel.Groups order, so
 * tab i and page i are the same group. Each page is a SelectEmojiGroupTabView bound to the view
 * model and group index i. Two listeners keep tabs and pages in step: paging moves the tab
 * indicator, and selecting a tab moves the pager. TabPagerAdapter keeps all pages alive and
 * refreshes a page each time it is attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using Google.Android.Material.Tabs;
using PrideTia.Apps.Native.Droid;
using PrideTia.Apps.Native.Droid.Dialogs;
using PrideTia.Apps.Native.Droid.Util;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.Dialogs.Settings;
using XCalendarApp.ViewModels;
using XCalendarApp.ViewModels.Dialogs.Settings;
using XCalendarApp.Common;

namespace XCalendarApp.Native.Droid.Dialogs.Settings
{
	public class SelectEmojiDialogFragment : DialogFragmentBase<SelectEmojiDialogVM>
	{
		#region fields

		private TabLayout? tabLayout;
		private ViewPager? viewPager;

		#endregion

		#region constructor

		public SelectEmojiDialogFragment() : base(Resource.Layout.SelectEmojiDialog, false, false)
		{
		}

		#endregion

		#region methods

		public override void OnCreateView()
		{
			try
			{
				AndroidX.AppCompat.Widget.Toolbar toolbar = layout.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.sedToolbar)!;
				toolbar.SetNavigationIcon(Resource.Drawable.ic_arrow_back_white);

				// When not shown as a dialog, the toolbar's top padding is set to the status bar
				// height so its content sits below the status bar.
				if (!ShowsDialog)
				{
					int statusBarHeight = StatusBarHelper.GetStatusBarHeight();
					toolbar.SetPadding(0, statusBarHeight, 0, 0);
				}

				toolbar.SetBackgroundColor(Activity.Resources.GetColorExt(Resource.Color.colorPrimary));
				toolbar.SetTitleTextColor((int)Color.White);
				// The overflow icon is tinted white to match the white title on the primary color
				// background.
				toolbar.OverflowIcon = DrawableHelper.GetColorDrawable(layout.Context!, Resource.Drawable.ic_more_vert_white, Color.White);
				toolbar.NavigationClick += Toolbar_NavigationClick;

				toolbar.Title = ViewModel.Title;

				tabLayout = layout.FindViewById<TabLayout>(Resource.Id.sedTabLayout);
				viewPager = layout.FindViewById<ViewPager>(Resource.Id.sedViewPager);

				foreach (SelectEmojiDialogVM.EmojiGroupVM cEmojiGroupVM in ViewModel.Groups)
				{
					TabLayout.Tab tabItem = tabLayout!.NewTab()
						.SetIcon(GetIconResource(cEmojiGroupVM));

					tabLayout.AddTab(tabItem);
				}

				tabLayout!.TabGravity = TabLayout.GravityFill;

				#region setup EmojiGroupViews

				List<View> cViews = new List<View>();
				// Pages are all created up front; index i ties the page to ViewModel.Groups[i] and
				// to tab i.
				for (int i = 0; i < ViewModel.Groups.Length; i++)
				{
					SelectEmojiGroupTabView cEmojiGroupTabView = new SelectEmojiGroupTabView(MainActivity);
					cEmojiGroupTabView.BindToScreen(ViewModel, i);

					cViews.Add(cEmojiGroupTabView);
				}

				TabPagerAdapter cTabPagerAdapter = new TabPagerAdapter(cViews);
				viewPager!.Adapter = cTabPagerAdapter;

				#region register listeners

				viewPager.AddOnPageChangeListener(new TabLayout.TabLayoutOnPageChangeListener(tabLayout));
				// Without this listener, tapping a tab would move only the indicator and not the
				// page.
				tabLayout.AddOnTabSelectedListener(new OnTabSelectedListener(viewPager));
				#endregion

				#endregion
			}
			catch (Exception cex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
			}
		}

		/// <summary>
		/// Maps a group key to its tab icon. Any key not listed, including null, gets the skin tone
		/// icon.
		/// </summary>
		public int GetIconResource(SelectEmojiDialogVM.EmojiGroupVM groupVM)
		{
			switch (groupVM.Key)
			{
				case "SmileysAndPeople":
					return Resource.Drawable.emoji_google_SmileysAndPeople;
				case "AnimalsAndNature":
					return Resource.Drawable.emoji_google_AnimalsAndNature;
				case "FoodAndDrink":
					return Resource.Drawable.emoji_google_FoodAndDrink;
				case "TravelAndPlaces":
					return Resource.Drawable.emoji_google_TravelAndPlaces;
				case "Activities":
					return Resource.Drawable.emoji_google_Activities;
				case "Objects":
					return Resource.Drawable.emoji_google_Objects;
				case "Symbols":
					return Resource.Drawable.emoji_google_Symbols;
				case "Flags":
					return Resource.Drawable.emoji_google_Flags;
				default:
					return Resource.Drawable.emoji_google_skin_tone;
			}
		}

		#endregion

		#region events

		#region TabPagerAdapter

		/// <summary>
		/// Pages belong to the list passed in and are never recreated, so a page removed from the
		/// container can be added again.
		/// </summary>
		public class TabPagerAdapter : PagerAdapter
		{
			#region fields

			private List<Android.Views.View> views;

			#endregion

			#region constructor

			public TabPagerAdapter(List<Android.Views.View> views)
			{
				this.views = views;
			}

			#endregion

			#region properties

			public override int Count => views.Count;

			#endregion

			#region method

			/// <summary>
			/// Adds the page for this position and returns the view itself as the page key. Refresh
			/// runs on every attach, not only the first. A position at or past the end returns
			/// null.
			/// </summary>
			public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
			{
				try
				{
					if (position < views.Count)
					{
						View view = views[position];
						container.AddView(view);

						(view as SelectEmojiGroupTabView)!.Refresh();

						return view;
					}
					else
						return null!;
				}
				catch (Exception cex)
				{
					GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);

					return null!;
				}
			}

			/// <summary>
			/// Detaches the page from the container but keeps it in the list, so a later
			/// InstantiateItem for the same position reuses it.
			/// </summary>
			public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
			{
				try
				{
					if (position < views.Count)
					{
						View view = views[position];
						container.RemoveView(view);
					}
				}
				catch (Exception cex)
				{
					GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
				}
			}

			/// <summary>
			/// Reference equality is enough because InstantiateItem returns the page view itself as
			/// its key.
			/// </summary>
			public override bool IsViewFromObject(View view, Java.Lang.Object @object)
			{

				return view == @object;
			}

			#endregion
		}

		#endregion

		#region OnTabSelectedListener

		public class OnTabSelectedListener : Java.Lang.Object, TabLayout.IOnTabSelectedListener
		{
			#region fields

			private ViewPager viewPager;

			#endregion

			public OnTabSelectedListener(ViewPager viewPager)
			{
				this.viewPager = viewPager;
			}

			/// <summary>
			/// Scrolls the pager to the tab's index with animation; reselecting or leaving a tab
			/// does nothing.
			/// </summary>
			public void OnTabSelected(TabLayout.Tab tab)
			{
				viewPager.SetCurrentItem(tab.Position, true);
			}

			public void OnTabReselected(TabLayout.Tab tab)
			{
			}

			public void OnTabUnselected(TabLayout.Tab tab)
			{
			}
		}

		#endregion

		#endregion
	}
}
