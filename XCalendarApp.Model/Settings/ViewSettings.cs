/*
 * Tracks which category IDs are hidden from a view; every ID not in ExcludedCategories counts as
 * checked. SetState updates that collection and writes it back to the application settings.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.Model.Settings
{
    public class ViewSettings
    {
        #region Properties

        public ObservableCollection<int> ExcludedCategories { get; set; }

        #endregion

        /// <summary>
        /// Keeps the passed collection itself, so later changes made through SetState also change
        /// the caller's collection.
        /// </summary>
        public ViewSettings(ObservableCollection<int> excludedCategories)
        {
            ExcludedCategories = excludedCategories;
        }

        public ViewSettings()
        {
            ExcludedCategories = new ObservableCollection<int>();
        }

        /// <summary>
        /// New settings that exclude no category.
        /// </summary>
        public static ViewSettings Empty()
        {
            return new ViewSettings();
        }

        public bool IsChecked(int categoryID)
        {
            return !ExcludedCategories.Contains(categoryID);
        }

        public void SetState(int categoryID, bool isChecked)
        {
            // The IsChecked guards keep duplicates out of the collection and skip Add or Remove
            // when the state already matches.
            if (isChecked && !IsChecked(categoryID))
            {
                ExcludedCategories.Remove(categoryID);
            }
            if (!isChecked && IsChecked(categoryID))
            {
                ExcludedCategories.Add(categoryID);
            }
            // This assignment runs even when nothing changed, so every call writes to the
            // settings.
            ApplicationSettings.Instance.ExcludedCategories = ExcludedCategories;
        }
    }
}
