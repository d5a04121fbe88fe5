/*
 * Builds the list of category filter rows shown to the user and keeps it current. The constructor
 * subscribes to model updates and birthday color changes. Both handlers call UpdateItems, which
 * rebuilds the whole list through CreateFilterItems and replaces Items instead of editing rows in
 * place. Each FilterItem carries a category's color, checked state and the names of its displayed
 * calendars. Its OnFilterCommand writes a new checked state back to the view settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using XCalendarApp.ApplicationControl;
using XCalendarApp.Common.Analytics;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.Localization;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Native.ViewModels.Colors;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Themes;

namespace XCalendarApp.Native.ViewModels.Main
{
    public class FilterVM : VMBase
    {
        /// <summary>
        /// Read from the theme controller on every access, so the value follows theme changes
        /// without being cached here.
        /// </summary>
        public static XColor TextColor { get { return ThemeController.Instance.GetAppointmentTextColor(); } }
        public static XColor ChromeTransparentBackgroundColor { get { return ThemeController.Instance.ChromeTransparentBackgroundColor; } }

        protected IModel mModel;
        public List<FilterItem> items = new List<FilterItem>();

        public List<FilterItem> Items
        {
            get { return items; }
            set
            {
                SetProperty(ref items, value);
            }
        }

        public FilterVM()
        {
            mModel = CalendarApplication.Instance.GetModel();
            mModel.ModelUpdated += mModel_ModelUpdated;
            Category.BirthdayColorChanged += Category_CategoryColorChanged;

            List<FilterItem> filterItems = CreateFilterItems();
            Items = filterItems;
        }

        void mModel_ModelUpdated(object sender, XCalendarApp.Model.Updates.ModelUpdateEventArgs e)
        {
            UpdateItems();
        }

        void Category_CategoryColorChanged(object sender, EventArgs e)
        {
            UpdateItems();
        }

        public void UpdateItems()
        {
            List<FilterItem> filterItems = CreateFilterItems();
            Items = filterItems;
        }

        public List<FilterItem> CreateFilterItems()
        {
            List<FilterItem> filterItems = new List<FilterItem>();
            var viewSettings = CalendarApplication.Instance.GetViewSettings();
            var categories = CalendarApplication.Instance.GetUsedCategories();

            // The query is deferred, so it is enumerated again for each category in the loop
            // below. Only calendars with Display set are included.
            var calendars = from a in CalendarApplication.Instance.GetCalendarAccounts()
                            from c in a.Calendars
                            where c.Display
                            select c;

            foreach (int categoryID in categories)
            {
                XColor color = CategoryColors.GetColor(categoryID);
                // A category with no displayed calendar gets an empty name list. For the category
                // ID -2 the localized Birthdays string is appended after any calendar names.
                var names = calendars.Where(c => c.CategoryID == categoryID).Select(c => c.Name).ToList();
                if (categoryID == -2)
                    names.Add(Localizer.GetString("Birthdays"));
                // IsChecked is taken from the view settings at build time and is not tied to them
                // afterwards.
                var filterItem = new FilterItem { CategoryID = categoryID, IsChecked = viewSettings.IsChecked(categoryID), Color = color, Names = names };
                filterItems.Add(filterItem);
            }
            return filterItems;
        }

        public class FilterItem
        {
            #region Properties

            public int CategoryID { get; set; }
            public XColor Color { get; set; }
            public bool IsChecked { get; set; }
            public List<string> Names { get; set; }

            #endregion

            /// <summary>
            /// Stores the new state in the view settings and records an analytics event. It does
            /// not change this item's IsChecked, which is refreshed only when the list is rebuilt.
            /// </summary>
            public void OnFilterCommand(bool isChecked)
            {
                CalendarApplication.Instance.GetViewSettings().SetState(CategoryID, isChecked);
                DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.Filter, AnalyticsEventAction.FilterChanged);
            }
        }
    }
}
