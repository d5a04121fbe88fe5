/*
 * Holds a fixed in-memory table of categories keyed by ID, each with a color ID and a type marking
 * it as a calendar or appointment category. The constructor fills the table with keys 1 through 24
 * as calendar categories, 101 through 111 as appointment categories, and a birthday entry under a
 * negative key. Every entry except the birthday one uses its own key as its color ID. Init must
 * run after construction to load the saved birthday color, and later changes go through
 * SetBirthdayColorID, which updates both the entry and application settings. Single-ID lookups
 * throw on unknown keys, while the list methods filter by type.
 */
using XCalendarApp.Common;
using XCalendarApp.Common.Settings;
using System.Linq;


namespace XCalendarApp.Model.Settings;


public class Categories {
    public const int BirthdayCategoryDefaultID = 22;
    public const int PersonalCategoryDefaultID = 8;
    public const int WorkCategoryDefaultID = 4;
    /// <summary>
    /// Negative so it cannot clash with the positive calendar and appointment keys;
    /// GetAllCalendarCategories filters it out, but GetAllCalendarCategoryIDs does not.
    /// </summary>
    public const int BirthdayCategoryID = -2;
    private readonly ApplicationSettings _applicationSettings;
    
    /// <summary>
    /// Entries are added only in the constructor, so the key set stays fixed; only the birthday
    /// entry's ColorID is changed afterwards.
    /// </summary>
    private Dictionary<int, Category> _categories = new();
    public Categories(ApplicationSettings applicationSettings) {
        // Starts with color ID 1 until Init applies the saved birthday color; it is the only entry
        // given a localized name.
        _categories.Add(BirthdayCategoryID, new() {
            ColorID = 1,
            CategoryType = CategoryType.CalendarCategory, 
            Name = Localizer.GetString("Birthday"),
        });
        // Calendar categories 1 through 24 each use their key as color ID, so GetColorID(7)
        // returns 7.
        _categories.Add(1, new() {
            ColorID = 1,
            CategoryType = CategoryType.CalendarCategory, 
            Name = ""
        });
        _categories.Add(2, new() {
            ColorID = 2,
            CategoryType = CategoryType.CalendarCategory, 
            Name = ""
        });
        _categories.Add(3, new() {
            ColorID = 3,
            CategoryType = CategoryType.CalendarCategory, 
            Name = ""
        });
        _categories.Add(4, new() {
            ColorID = 4,
            CategoryType = CategoryType.CalendarCategory, 
            Name = ""
        });
        _categories.Add(5, new() {
            ColorID = 5,
            CategoryType = CategoryType.CalendarCategory, 
            Name = ""
        });
        _categories.Add(6, new() {
            ColorID = 6,
            CategoryType = CategoryType.CalendarCategory, 
            Name = ""
        });
        _categories.Add(7, new() {
            ColorID = 7,
            CategoryType = CategoryType.CalendarCategory, 
            Name = ""
        });
        _categories.Add(8, new() {
            ColorID = 8,
            CategoryType = CategoryType.CalendarCategory, 
            Name = ""
        });
        _categories.Add(9, new() {
            ColorID = 9,
            CategoryType = CategoryType.CalendarCategory, 
            Name = ""
        });
        _categories.Add(10, new() {
            ColorID = 10,
            CategoryType = CategoryType.CalendarCategory, 
            Name = ""
        });
        _categories.Add(11, new() {
            ColorID = 11,
            CategoryType = CategoryType.CalendarCategory, 
            Name = ""
        });
        _categories.Add(12, new() {
            ColorID = 12,
            CategoryType = CategoryType.CalendarCategory, 
            Name = ""
        });
        _categories.Add(13, new() {
            ColorID = 13,
            CategoryType = CategoryType.CalendarCategory, 
            Name = ""
        });
        _categories.Add(14, new() {
            ColorID = 14,
            CategoryType = CategoryType.CalendarCategory, 
            Name = ""
        });
        _categories.Add(15, new() {
            ColorID = 15,
            CategoryType = CategoryType.CalendarCategory, 
            Name = ""
        });
        _categories.Add(16, new() {
            ColorID = 16,
            CategoryType = CategoryType.CalendarCategory, 
            Name = ""
        });
        _categories.Add(17, new() {
            ColorID = 17,
            CategoryType = CategoryType.CalendarCategory, 
            Name = ""
        });
        _categories.Add(18, new() {
            ColorID = 18,
            CategoryType = CategoryType.CalendarCategory, 
            Name = ""
        });
        _categories.Add(19, new() {
            ColorID = 19,
            CategoryType = CategoryType.CalendarCategory, 
            Name = ""
        });
        _categories.Add(20, new() {
            ColorID = 20,
            CategoryType = CategoryType.CalendarCategory, 
            Name = ""
        });
        _categories.Add(21, new() {
            ColorID = 21,
            CategoryType = CategoryType.CalendarCategory, 
            Name = ""
        });
        // Key 22 is written through the constant; if the constant were changed to another key
        // already added here, Dictionary.Add would throw a duplicate-key ArgumentException.
        _categories.Add(BirthdayCategoryDefaultID, new() {
            ColorID = BirthdayCategoryDefaultID,
            CategoryType = CategoryType.CalendarCategory, 
            Name = ""
        });
        _categories.Add(23, new() {
            ColorID = 23,
            CategoryType = CategoryType.CalendarCategory, 
            Name = ""
        });
        _categories.Add(24, new() {
            ColorID = 24,
            CategoryType = CategoryType.CalendarCategory, 
            Name = ""
        });
        // Appointment categories occupy 101 through 111, a range apart from the calendar keys;
        // only these pass IsValidAppointmentCategory.
        _categories.Add(101, new() {
            ColorID = 101,
            CategoryType = CategoryType.AppointmentCategory, 
            Name = ""
        });
        _categories.Add(102, new() {
            ColorID = 102,
            CategoryType = CategoryType.AppointmentCategory, 
            Name = ""
        });
        _categories.Add(103, new() {
            ColorID = 103,
            CategoryType = CategoryType.AppointmentCategory, 
            Name = ""
        });
        _categories.Add(104, new() {
            ColorID = 104,
            CategoryType = CategoryType.AppointmentCategory, 
            Name = ""
        });
        _categories.Add(105, new() {
            ColorID = 105,
            CategoryType = CategoryType.AppointmentCategory, 
            Name = ""
        });
        _categories.Add(106, new() {
            ColorID = 106,
            CategoryType = CategoryType.AppointmentCategory, 
            Name = ""
        });
        _categories.Add(107, new() {
            ColorID = 107,
            CategoryType = CategoryType.AppointmentCategory, 
            Name = ""
        });
        _categories.Add(108, new() {
            ColorID = 108,
            CategoryType = CategoryType.AppointmentCategory, 
            Name = ""
        });
        _categories.Add(109, new() {
            ColorID = 109,
            CategoryType = CategoryType.AppointmentCategory, 
            Name = ""
        });
        _categories.Add(110, new() {
            ColorID = 110,
            CategoryType = CategoryType.AppointmentCategory, 
            Name = ""
        });
        _categories.Add(111, new() {
            ColorID = 111,
            CategoryType = CategoryType.AppointmentCategory, 
            Name = ""
        });
        // Settings are kept for Init and SetBirthdayColorID; the table itself does not read them
        // during construction.
        _applicationSettings = applicationSettings;
    }

    /// <summary>
    /// Must be called after construction, or GetBirthdayColorID keeps returning the initial 1; it
    /// also writes the same value back to settings.
    /// </summary>
    public void Init() {
        SetBirthdayColorID(_applicationSettings.BirthdayColorID);
    }


    /// <summary>
    /// Scans all entries instead of using a keyed lookup; returns false both for unknown keys and
    /// for calendar keys, e.g. 5 gives false and 105 gives true.
    /// </summary>
    public bool IsValidAppointmentCategory(int categoryID) =>
        _categories.Any(c => c.Key == categoryID && c.Value.CategoryType == CategoryType.AppointmentCategory);
    
    /// <summary>
    /// Changes the in-memory entry and copies the value into application settings, which is where
    /// Init reads it from.
    /// </summary>
    internal void SetBirthdayColorID(int colorID) {
        _categories[BirthdayCategoryID].ColorID = colorID;
        _applicationSettings.BirthdayColorID = colorID;
    }

    /// <summary>
    /// Returns the entry's current color, which is 1 if neither Init nor SetBirthdayColorID has run
    /// yet.
    /// </summary>
    public int GetBirthdayColorID() {
        return _categories[BirthdayCategoryID].ColorID;
    }


    /// <summary>
    /// Throws ArgumentException for keys outside the table, e.g. 0, 25 or 100; the birthday key is
    /// valid and returns the current birthday color.
    /// </summary>
    public int GetColorID(int categoryID) {
        if (!_categories.TryGetValue(categoryID, out var category))
            throw new ArgumentException("Invalid categoryID");
        return category.ColorID;
    }

    /// <summary>
    /// Unknown keys throw just as in GetColorID; the birthday key returns its localized name.
    /// </summary>
    public string GetCategoryName(int categoryID) {
        if (!_categories.TryGetValue(categoryID, out var category))
            throw new ArgumentException("Invalid categoryID");
        return category.Name;
    }

    /// <summary>
    /// Leaves out the birthday entry, so the result holds the 24 entries keyed 1 through 24.
    /// </summary>
    public List<KeyValuePair<int, Category>> GetAllCalendarCategories() {
        return _categories.Where(c => 
            c.Value.CategoryType == CategoryType.CalendarCategory && 
            c.Key != BirthdayCategoryID).ToList();
    }

    /// <summary>
    /// Unlike GetAllCalendarCategories, keeps the birthday key, returning 25 IDs including the
    /// negative one.
    /// </summary>
    public List<int> GetAllCalendarCategoryIDs() {
        return _categories.Keys
            .Where(k => 
                _categories[k].CategoryType == CategoryType.CalendarCategory)
            .ToList();
    }

    /// <summary>
    /// Returns the 11 entries keyed 101 through 111; the birthday entry is a calendar category and
    /// so is never included.
    /// </summary>
    public List<KeyValuePair<int, Category>> GetAppointmentCategories() {
        return _categories.Where(c => 
            c.Value.CategoryType == CategoryType.AppointmentCategory).ToList();
    }
}
