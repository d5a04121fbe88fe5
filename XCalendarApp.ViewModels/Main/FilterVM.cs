/*
 * Builds the category filter list: one entry per category id from UsedCategoriesQuery, each with
 * its color, its checked state from ViewSettings and the names of the displayed calendars in that
 * category. The list is built in the constructor and rebuilt on every model update event. Toggling
 * an entry writes its state back to ViewSettings through FilterItem.OnFilterCommand. The two color
 * properties are read from the theme controller on each get.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Drawing;
using PrideTia.Apps.ViewModels;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Model.Updates;
using XCalendarApp.Queries;
using XCalendarApp.Queries.Model;
using XCalendarApp.ViewModels.Colors;
using XCalendarApp.ViewModels.Themes;

namespace XCalendarApp.ViewModels.Main
{
    public class FilterVM : VMBase
    {
        protected IModel mModel = null;

        public static Color TextColor
        {
            get { return ThemeController.Instance.GetAppointmentTextColor(); }
        }

        public static Color ChromeTransparentBackgroundColor
        {
            get { return ThemeController.Instance.ChromeTransparentBackgroundColor; }
        }

        public List<FilterItem> Items
        {
            get { return items; }
            set { SetProperty(ref items, value); }
        }
        public List<FilterItem> items = new List<FilterItem>();

        public FilterVM()
        {
            mModel = XDependencyService.Get<IModel>();
            mModel.ModelUpdated += mModel_ModelUpdated;

            // The list is built before it is assigned, so Items goes through SetProperty once with
            // the finished list.
            var items = CreateFilterItems();
            Items = items;
        }

        private void mModel_ModelUpdated(object sender, ModelUpdateEventArgs e)
        {
            UpdateItems();
        }

        /// <summary>
        /// Existing FilterItem objects are not updated in place; a fresh list replaces them.
        /// </summary>
        public void UpdateItems()
        {
            var items = CreateFilterItems();
            Items = items;
        }

        public class FilterItem
        {
            public int CategoryID { get; set; }
            public Color Color { get; set; }
            public bool IsChecked { get; set; }
            public List<string> Names { get; set; }

            public void OnFilterCommand(bool isChecked)
            {
                // Only the stored setting changes here; this item's IsChecked keeps its old value
                // until the list is rebuilt.
                XDependencyService.Get<ViewSettings>().SetState(CategoryID, isChecked);
            }
        }

        public List<FilterItem> CreateFilterItems()
        {
            var result = new List<FilterItem>();

            var viewSettings = XDependencyService.Get<ViewSettings>();
            var categoryList = Mediator.Send<UsedCategoriesQuery, List<int>>(new UsedCategoriesQuery());
            // Only calendars with Display set contribute names, and this sequence is filtered
            // again for each category in the loop below.
            var ical = Mediator.Send<GetCalendarAccountsQuery, List<ICalendarAccount>>(new GetCalendarAccountsQuery()).SelectMany(a => a.Calendars.Where(c => c.Display));
            foreach (var categoryID in categoryList)
            {
                var color = CategoryColors.GetColor(categoryID);
                var names = ical.Where(c => c.CategoryID == categoryID).Select(c => c.Name).ToList();
                // The -2 category gets the localized "Birthdays" label added after any calendar
                // names.
                if (categoryID == -2) {
                    names.Add(Localizer.GetString("Birthdays"));
                }
                var item = new FilterItem
                {
                    CategoryID = categoryID,
                    IsChecked = viewSettings.IsChecked(categoryID),
                    Color = color,
                    Names = names,
                };
                result.Add(item);
            }

            return result;
        }
    }
}
