/*
 * Keeps a process-wide static table of categories keyed by ID, each holding a color ID and a kind.
 * The table has calendar categories 1 to 24, a birthday entry under -2, and appointment categories
 * 101 to 111. The static constructor fills the table when the type is first used.
 * SetBirthdayColorID changes the birthday entry's color and raises BirthdayColorChanged. Lookups
 * by ID throw ArgumentException for unknown IDs, while the list methods filter the table by kind.
 */
using System;
using XCalendarApp.Common.Localization;
using XCalendarApp.Model.Settings;
using System.ComponentModel;
using System.Collections.Generic;
using XCalendarApp.Common.ExceptionHandling;
using System.Linq;

namespace XCalendarApp.Model.Settings
{
    public class Category
    {
        /// <summary>
        /// These default IDs are keys of ordinary calendar entries in the table below, each with a
        /// color ID equal to its key.
        /// </summary>
        public const int BirthdayCategoryDefaultID = 22;
        public const int PersonalCategoryDefaultID = 8;
        public const int WorkCategoryDefaultID = 4;

        /// <summary>
        /// Key of the birthday entry, kept outside the 1–24 range. Its color starts as 1 and
        /// changes only through SetBirthdayColorID.
        /// </summary>
        public const int BirthdayCategoryID = -2;

        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so adding an entry with an existing ID here
        /// would make the type fail to initialize.
        /// </summary>
        private static Dictionary<int, Category> Categories = new Dictionary<int, Category>();

        static Category()
        {
            // The birthday entry is the only one with a name, read from the localizer when the
            // type is first used. All other entries have empty names.
            Categories.Add(BirthdayCategoryID, new Category() { ColorID = 1, CategoryType = CategoryType.CalendarCategory, Name = Localizer.GetString("Birthday") });
            Categories.Add(1, new Category() { ColorID = 1, CategoryType = CategoryType.CalendarCategory, Name = "" });
            Categories.Add(2, new Category() { ColorID = 2, CategoryType = CategoryType.CalendarCategory, Name = "" });
            Categories.Add(3, new Category() { ColorID = 3, CategoryType = CategoryType.CalendarCategory, Name = "" });
            Categories.Add(WorkCategoryDefaultID, new Category() { ColorID = WorkCategoryDefaultID, CategoryType = CategoryType.CalendarCategory, Name = "" });
            Categories.Add(5, new Category() { ColorID = 5, CategoryType = CategoryType.CalendarCategory, Name = "" });
            Categories.Add(6, new Category() { ColorID = 6, CategoryType = CategoryType.CalendarCategory, Name = "" });
            Categories.Add(7, new Category() { ColorID = 7, CategoryType = CategoryType.CalendarCategory, Name = "" });
            Categories.Add(PersonalCategoryDefaultID, new Category() { ColorID = PersonalCategoryDefaultID, CategoryType = CategoryType.CalendarCategory, Name = "" });
            Categories.Add(9, new Category() { ColorID = 9, CategoryType = CategoryType.CalendarCategory, Name = "" });
            Categories.Add(10, new Category() { ColorID = 10, CategoryType = CategoryType.CalendarCategory, Name = "" });
            Categories.Add(11, new Category() { ColorID = 11, CategoryType = CategoryType.CalendarCategory, Name = "" });
            Categories.Add(12, new Category() { ColorID = 12, CategoryType = CategoryType.CalendarCategory, Name = "" });
            Categories.Add(13, new Category() { ColorID = 13, CategoryType = CategoryType.CalendarCategory, Name = "" });
            Categories.Add(14, new Category() { ColorID = 14, CategoryType = CategoryType.CalendarCategory, Name = "" });
            Categories.Add(15, new Category() { ColorID = 15, CategoryType = CategoryType.CalendarCategory, Name = "" });
            Categories.Add(16, new Category() { ColorID = 16, CategoryType = CategoryType.CalendarCategory, Name = "" });
            Categories.Add(17, new Category() { ColorID = 17, CategoryType = CategoryType.CalendarCategory, Name = "" });
            Categories.Add(18, new Category() { ColorID = 18, CategoryType = CategoryType.CalendarCategory, Name = "" });
            Categories.Add(19, new Category() { ColorID = 19, CategoryType = CategoryType.CalendarCategory, Name = "" });
            Categories.Add(20, new Category() { ColorID = 20, CategoryType = CategoryType.CalendarCategory, Name = "" });
            Categories.Add(21, new Category() { ColorID = 21, CategoryType = CategoryType.CalendarCategory, Name = "" });
            Categories.Add(BirthdayCategoryDefaultID, new Category() { ColorID = BirthdayCategoryDefaultID, CategoryType = CategoryType.CalendarCategory, Name = "" });
            Categories.Add(23, new Category() { ColorID = 23, CategoryType = CategoryType.CalendarCategory, Name = "" });
            Categories.Add(24, new Category() { ColorID = 24, CategoryType = CategoryType.CalendarCategory, Name = "" });

            // Appointment categories use IDs 101 to 111, apart from the calendar IDs.
            // IsValidAppointmentCategory accepts only these.
            Categories.Add(101, new Category() { ColorID = 101, CategoryType = CategoryType.AppointmentCategory, Name = "" });
            Categories.Add(102, new Category() { ColorID = 102, CategoryType = CategoryType.AppointmentCategory, Name = "" });
            Categories.Add(103, new Category() { ColorID = 103, CategoryType = CategoryType.AppointmentCategory, Name = "" });
            Categories.Add(104, new Category() { ColorID = 104, CategoryType = CategoryType.AppointmentCategory, Name = "" });
            Categories.Add(105, new Category() { ColorID = 105, CategoryType = CategoryType.AppointmentCategory, Name = "" });
            Categories.Add(106, new Category() { ColorID = 106, CategoryType = CategoryType.AppointmentCategory, Name = "" });
            Categories.Add(107, new Category() { ColorID = 107, CategoryType = CategoryType.AppointmentCategory, Name = "" });
            Categories.Add(108, new Category() { ColorID = 108, CategoryType = CategoryType.AppointmentCategory, Name = "" });
            Categories.Add(109, new Category() { ColorID = 109, CategoryType = CategoryType.AppointmentCategory, Name = "" });
            Categories.Add(110, new Category() { ColorID = 110, CategoryType = CategoryType.AppointmentCategory, Name = "" });
            Categories.Add(111, new Category() { ColorID = 111, CategoryType = CategoryType.AppointmentCategory, Name = "" });
        }

        #region Properties

        public int ColorID { get; set; }
        public string Name { get; set; }
        public CategoryType CategoryType { get; set; }

        #endregion

        /// <summary>
        /// Static event raised with a null sender; a subscriber stays referenced for the life of
        /// the process unless it unsubscribes.
        /// </summary>
        public static event EventHandler BirthdayColorChanged;

        public static bool IsValidAppointmentCategory(int categoryID)
        {
            // Scans every entry and returns false both for unknown IDs and for calendar IDs.
            return Categories.Any(c => c.Key == categoryID && c.Value.CategoryType == CategoryType.AppointmentCategory);
        }

        public static void SetBirthdayColorID(int colorID)
        {
            // Changes the shared entry, so GetBirthdayColorID and GetColorID(BirthdayCategoryID)
            // both see the new value. The event fires even when the color stays the same.
            Categories[BirthdayCategoryID].ColorID = colorID;
            BirthdayColorChanged?.Invoke(null, EventArgs.Empty);
        }

        public static int GetBirthdayColorID()
        {
            return Categories[BirthdayCategoryID].ColorID;
        }

        public static int GetColorID(int categoryID)
        {
            Category cat;
            if (!Categories.TryGetValue(categoryID, out cat))
            {
                throw new ArgumentException("Invalid categoryID");
            }
            return cat.ColorID;
        }

        public static string GetCategoryName(int categoryID)
        {
            Category cat;
            if (!Categories.TryGetValue(categoryID, out cat))
            {
                throw new ArgumentException("Invalid categoryID");
            }
            return cat.Name;
        }

        public static List<KeyValuePair<int, Category>> GetAllCalendarCategories()
        {
            // Leaves out the birthday entry, whereas GetAllCalendarCategoryIDs includes -2 among
            // its IDs.
            return Categories.Where(c => c.Value.CategoryType == CategoryType.CalendarCategory && c.Key != BirthdayCategoryID).ToList();
        }

        public static List<int> GetAllCalendarCategoryIDs()
        {
            return Categories.Keys.Where(k => Categories[k].CategoryType == CategoryType.CalendarCategory).ToList();
        }

        public static List<KeyValuePair<int, Category>> GetAppointmentCategories()
        {
            return Categories.Where(c => c.Value.CategoryType == CategoryType.AppointmentCategory).ToList();
        }
    }
}
