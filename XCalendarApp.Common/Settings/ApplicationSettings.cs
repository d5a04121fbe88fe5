/*
 * Maps each calendar preference to a store key equal to its property name, and Load gives the
 * default used for a key that is absent. The constructor keeps its four services and loads at
 * once. From then on getters return the field copies, while setters update the field and write the
 * same key. Enum setters write the int value, and the excluded-category list is written as a
 * comma-joined string. The generic GetSetting and SetSetting apply the same conversions by
 * dispatching on the runtime type of the value. The installation, first-startup, network and
 * time-format properties have no field and read their service on each access.
 */
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.Configuration;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Locations;
using XCalendarApp.Common.Logging;
using System.Collections.ObjectModel;
using System.Globalization;
using BraneLin.Apps.Common.Apps;
using BraneLin.Apps.Common.Net.Settings;
using BraneLin.Apps.Common.Settings;

namespace XCalendarApp.Common.Settings
{
  /// <summary>
  /// Typed calendar settings over the platform IAppSettings store. Values are kept in memory and
  /// read again by Load; every setter writes the store at once. Application id, first startup,
  /// HttpsOnly and time format come from the shared BraneLin services, so both sides see one value.
  /// </summary>
  public class ApplicationSettings
  {
    /// <summary>
    /// The key-value store behind every cached property and behind the generic helpers.
    /// </summary>
    private readonly IAppSettings _settings;
    /// <summary>
    /// Source of the installation id and the first-startup facts, read on each access and never
    /// copied into a field.
    /// </summary>
    private readonly IApplicationInfo _applicationInfo;
    /// <summary>
    /// Supplies HttpsOnly, read live on each access.
    /// </summary>
    private readonly NetworkSettings _networkSettings;
    /// <summary>
    /// Owns the time display format, which the BraneLin code reads from the same place.
    /// </summary>
    private readonly ICommonApplicationSettings _commonApplicationSettings;

    /// <summary>
    /// The singleton registered by AddCalendarCommonServices.
    /// </summary>
    public static ApplicationSettings Instance => XDependencyService.Get<ApplicationSettings>();

    /// <summary>
    /// Field copies of stored values. They change only through Load or the matching setter, so a
    /// value written to the store by another process is seen here only after Load runs again.
    /// </summary>
    private DayOfWeek firstDayOfWeek;
    private bool showWeekNumbers;
    private int maxHistoryDataInMonths;
    private bool enableEmojis;
    private bool suggestions;
    private bool showUnansweredInvites;
    private ColorPaletteType colorPalette;
    private bool showMonthDayPopup;
    private bool hideBirthdaysOnWidget;
    private int? birthdayReminderInMinutes;
    private string birthdayEmoji;
    private int birthdayColorID;
    private int? backgroundSyncIntervalInMinutes;
    private int? caldavBackgroundSyncIntervalInMinutes;
    private int? iCloudBackgroundSyncIntervalInMinutes;
    private int? webcalBackgroundSyncIntervalInMinutes;
    private bool useNewCaldavAccountId;
    private bool hasDeletedGoogleDeprecatedContacts;
    private ObservableCollection<int> excludedCategories;
    private string deviceNotificationUri;
    private int? defaultAppointmentReminderInMinutes;
    private int? defaultWholeDayAppointmentReminderInMinutes;
    private int defaultAppointmentLengthInMinutes;
    private string defaultCalendarID;
    private int appointmentOpenCount;
    private bool premiumPurchased;
    private bool notificationDataIsSensitive;
    private int dayStartHour;
    private SizeSetting hourSize;
    private int showMSDeprecatedAPI;

    /// <summary>
    /// Load reads only _settings, so that field must be assigned before the Load call below.
    /// </summary>
    public ApplicationSettings(IAppSettings settings, IApplicationInfo applicationInfo, NetworkSettings networkSettings, ICommonApplicationSettings commonApplicationSettings)
    {
      _settings = settings;
      _applicationInfo = applicationInfo;
      _networkSettings = networkSettings;
      _commonApplicationSettings = commonApplicationSettings;

      // Load runs during construction, so a stored value it cannot parse makes the constructor
      // throw. One example is a non-numeric entry in the excluded-category list.
      Load();
    }

    /// <summary>
    /// Re-reads every kept value from the store, e.g. in a widget process after the app changed
    /// them.
    /// </summary>
    public void Load()
    {
      // The week starts on the culture's first day until the user picks one.
      firstDayOfWeek = _settings.GetSetting(nameof(FirstDayOfWeek), CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek);
      // Each second argument is the default for that key, so changing one alters what a fresh
      // install sees but not what a user has already saved.
      showWeekNumbers = _settings.GetSetting(nameof(ShowWeekNumbers), false);
      // The shortest history the sync options offer.
      maxHistoryDataInMonths = _settings.GetSetting(nameof(MaxHistoryDataInMonths), 3);
      enableEmojis = _settings.GetSetting(nameof(EnableEmojis), true);
      suggestions = _settings.GetSetting(nameof(Suggestions), true);
      showUnansweredInvites = _settings.GetSetting(nameof(ShowUnansweredInvites), false);
      colorPalette = _settings.GetSetting(nameof(ColorPalette), ColorPaletteType.Classic);
      showMonthDayPopup = _settings.GetSetting(nameof(ShowMonthDayPopup), true);
      hideBirthdaysOnWidget = _settings.GetSetting(nameof(HideBirthdaysOnWidget), false);
      // Minute values are nullable: null means no reminder or no background sync. First startup
      // writes the real defaults.
      birthdayReminderInMinutes = _settings.GetSetting(nameof(BirthdayReminderInMinutes), (int?)null);
      // Birthday cake.
      birthdayEmoji = _settings.GetSetting(nameof(BirthdayEmoji), "\U0001F382");
      // Same colour as Category.BirthdayCategoryDefaultID.
      birthdayColorID = _settings.GetSetting(nameof(BirthdayColorID), 22);
      // The four sync intervals are separate keys. Here a null CalDAV, iCloud or webcal interval
      // does not fall back to the general one.
      backgroundSyncIntervalInMinutes = _settings.GetSetting(nameof(BackgroundSyncIntervalInMinutes), (int?)null);
      caldavBackgroundSyncIntervalInMinutes = _settings.GetSetting(nameof(CaldavBackgroundSyncIntervalInMinutes), (int?)null);
      iCloudBackgroundSyncIntervalInMinutes = _settings.GetSetting(nameof(ICloudBackgroundSyncIntervalInMinutes), (int?)null);
      webcalBackgroundSyncIntervalInMinutes = _settings.GetSetting(nameof(WebcalBackgroundSyncIntervalInMinutes), (int?)null);
      useNewCaldavAccountId = _settings.GetSetting(nameof(UseNewCaldavAccountId), false);
      hasDeletedGoogleDeprecatedContacts = _settings.GetSetting(nameof(HasDeletedGoogleDeprecatedContacts), false);
      // Stored as a comma separated list of category ids.
      excludedCategories = new ObservableCollection<int>(_settings.GetSetting(nameof(ExcludedCategories), "")
        .Split(',', StringSplitOptions.RemoveEmptyEntries).Select(id => int.Parse(id, CultureInfo.InvariantCulture)));
      deviceNotificationUri = _settings.GetSetting(nameof(DeviceNotificationUri), "");
      // Timed and whole-day reminders are separate keys, and both stay null until first written.
      defaultAppointmentReminderInMinutes = _settings.GetSetting(nameof(DefaultAppointmentReminderInMinutes), (int?)null);
      defaultWholeDayAppointmentReminderInMinutes = _settings.GetSetting(nameof(DefaultWholeDayAppointmentReminderInMinutes), (int?)null);
      defaultAppointmentLengthInMinutes = _settings.GetSetting(nameof(DefaultAppointmentLengthInMinutes), 60);
      // Read through the string overload, so the value stays null until a calendar has been
      // chosen.
      defaultCalendarID = _settings.GetSetting(nameof(DefaultCalendarID), (string)null);
      appointmentOpenCount = _settings.GetSetting(nameof(AppointmentOpenCount), 0);
      premiumPurchased = _settings.GetSetting(nameof(PremiumPurchased), false);
      notificationDataIsSensitive = _settings.GetSetting(nameof(NotificationDataIsSensitive), false);
      // A default of 8 makes the day and week views open at 08:00.
      dayStartHour = _settings.GetSetting(nameof(DayStartHour), 8);
      hourSize = _settings.GetSetting(nameof(HourSize), SizeSetting.Medium);
      // The deprecated-account check counter starts at zero on a fresh install.
      showMSDeprecatedAPI = _settings.GetSetting(nameof(ShowMSDeprecatedAPI), 0);
    }

    /// <summary>
    /// Reads a setting by key. bool, short, int, DateTime and string go to their own store
    /// overload; enums are kept as int, as the store keeps them.
    /// </summary>
    public T GetSetting<T>(string key, T defaultValue)
    {
      // Dispatch is on the runtime value of defaultValue, not on T. A null default takes the
      // string arm, and a non-null int? default is boxed as int and takes the int arm. In the enum
      // arm the stored int is turned back into T: with default SizeSetting.Medium the store is
      // read with default 1, and a stored 2 yields SizeSetting.Large.
      object value = defaultValue switch
      {
        bool b => _settings.GetSetting(key, b),
        short s => _settings.GetSetting(key, s),
        int i => _settings.GetSetting(key, i),
        DateTime d => _settings.GetSetting(key, d),
        Enum e => Enum.ToObject(typeof(T), _settings.GetSetting(key, Convert.ToInt32(e))),
        _ => _settings.GetSetting(key, defaultValue as string),
      };
      // For the bool, short, int, DateTime and enum arms, the object already has T's runtime type,
      // so this unboxing cast succeeds for them.
      return (T)value;
    }

    public void SetSetting<T>(string key, T value)
    {
      // Writes with the same runtime-type dispatch as GetSetting, so a value saved here reads back
      // there. For example, SetSetting("HourSize", SizeSetting.Large) stores 2, and a null value
      // of any type takes the string arm and stores a null string.
      switch (value)
      {
        case bool b: _settings.SetSetting(key, b); break;
        case short s: _settings.SetSetting(key, s); break;
        case int i: _settings.SetSetting(key, i); break;
        case DateTime d: _settings.SetSetting(key, d); break;
        case Enum e: _settings.SetSetting(key, Convert.ToInt32(e)); break;
        default: _settings.SetSetting(key, value as string); break;
      }
    }

    /// <summary>
    /// Stored as the DayOfWeek number from Sunday 0 to Saturday 6, so Monday is saved as 1.
    /// LastDayOfWeek follows at once: Sunday (0) gives (0 + 6) % 7 = 6, which is Saturday.
    /// </summary>
    public DayOfWeek FirstDayOfWeek
    {
      get => firstDayOfWeek;
      set
      {
        firstDayOfWeek = value;
        _settings.SetSetting(nameof(FirstDayOfWeek), (int)value);
      }
    }

    /// <summary>
    /// The day before FirstDayOfWeek, e.g. Sunday when the week starts on Monday.
    /// </summary>
    public DayOfWeek LastDayOfWeek => (DayOfWeek)(((int)firstDayOfWeek + 6) % 7);

    public bool ShowWeekNumbers
    {
      get => showWeekNumbers;
      set
      {
        showWeekNumbers = value;
        _settings.SetSetting(nameof(ShowWeekNumbers), value);
      }
    }

    /// <summary>
    /// Kept by ICommonApplicationSettings under the same key, so the BraneLin time formatting
    /// follows a change made here at once.
    /// </summary>
    public BraneLin.Apps.Common.DateTimes.TimeDisplayFormat TimeDisplayFormat
    {
      // The two TimeDisplayFormat enums are converted by numeric value, so their members must keep
      // matching values.
      get => (BraneLin.Apps.Common.DateTimes.TimeDisplayFormat)_commonApplicationSettings.TimeDisplayFormat;
      set => _commonApplicationSettings.TimeDisplayFormat = (BraneLin.Apps.Common.Types.TimeDisplayFormat)value;
    }

    public int MaxHistoryDataInMonths
    {
      get => maxHistoryDataInMonths;
      set
      {
        maxHistoryDataInMonths = value;
        _settings.SetSetting(nameof(MaxHistoryDataInMonths), value);
      }
    }

    public bool EnableEmojis
    {
      get => enableEmojis;
      set
      {
        enableEmojis = value;
        _settings.SetSetting(nameof(EnableEmojis), value);
      }
    }

    /// <summary>
    /// The id of this installation, created and stored on first use.
    /// </summary>
    public string ApplicationID => _applicationInfo.ApplicationId;

    /// <summary>
    /// Subject and location suggestions while typing an appointment.
    /// </summary>
    public bool Suggestions
    {
      get => suggestions;
      set
      {
        suggestions = value;
        _settings.SetSetting(nameof(Suggestions), value);
      }
    }

    public bool ShowUnansweredInvites
    {
      get => showUnansweredInvites;
      set
      {
        showUnansweredInvites = value;
        _settings.SetSetting(nameof(ShowUnansweredInvites), value);
      }
    }

    /// <summary>
    /// Saved as its int, with Classic as 0 and Modern as 1, so the stored number depends on the
    /// enum order.
    /// </summary>
    public ColorPaletteType ColorPalette
    {
      get => colorPalette;
      set
      {
        colorPalette = value;
        _settings.SetSetting(nameof(ColorPalette), (int)value);
      }
    }

    public bool ShowMonthDayPopup
    {
      get => showMonthDayPopup;
      set
      {
        showMonthDayPopup = value;
        _settings.SetSetting(nameof(ShowMonthDayPopup), value);
      }
    }

    public bool HideBirthdaysOnWidget
    {
      get => hideBirthdaysOnWidget;
      set
      {
        hideBirthdaysOnWidget = value;
        _settings.SetSetting(nameof(HideBirthdaysOnWidget), value);
      }
    }

    /// <summary>
    /// The nullable value goes to the store without conversion, unlike the enum setters, which cast
    /// to int first.
    /// </summary>
    public int? BirthdayReminderInMinutes
    {
      get => birthdayReminderInMinutes;
      set
      {
        birthdayReminderInMinutes = value;
        _settings.SetSetting(nameof(BirthdayReminderInMinutes), value);
      }
    }

    public string BirthdayEmoji
    {
      get => birthdayEmoji;
      set
      {
        birthdayEmoji = value;
        _settings.SetSetting(nameof(BirthdayEmoji), value);
      }
    }

    public int BirthdayColorID
    {
      get => birthdayColorID;
      set
      {
        birthdayColorID = value;
        _settings.SetSetting(nameof(BirthdayColorID), value);
      }
    }

    /// <summary>
    /// 0 syncs directly and subscribes to push notifications; null never syncs in the background.
    /// </summary>
    public int? BackgroundSyncIntervalInMinutes
    {
      get => backgroundSyncIntervalInMinutes;
      set
      {
        backgroundSyncIntervalInMinutes = value;
        _settings.SetSetting(nameof(BackgroundSyncIntervalInMinutes), value);
      }
    }

    public int? CaldavBackgroundSyncIntervalInMinutes
    {
      get => caldavBackgroundSyncIntervalInMinutes;
      set
      {
        caldavBackgroundSyncIntervalInMinutes = value;
        _settings.SetSetting(nameof(CaldavBackgroundSyncIntervalInMinutes), value);
      }
    }

    public int? ICloudBackgroundSyncIntervalInMinutes
    {
      get => iCloudBackgroundSyncIntervalInMinutes;
      set
      {
        iCloudBackgroundSyncIntervalInMinutes = value;
        _settings.SetSetting(nameof(ICloudBackgroundSyncIntervalInMinutes), value);
      }
    }

    public int? WebcalBackgroundSyncIntervalInMinutes
    {
      get => webcalBackgroundSyncIntervalInMinutes;
      set
      {
        webcalBackgroundSyncIntervalInMinutes = value;
        _settings.SetSetting(nameof(WebcalBackgroundSyncIntervalInMinutes), value);
      }
    }

    public bool UseNewCaldavAccountId
    {
      get => useNewCaldavAccountId;
      set
      {
        useNewCaldavAccountId = value;
        _settings.SetSetting(nameof(UseNewCaldavAccountId), value);
      }
    }

    public bool HasDeletedGoogleDeprecatedContacts
    {
      get => hasDeletedGoogleDeprecatedContacts;
      set
      {
        hasDeletedGoogleDeprecatedContacts = value;
        _settings.SetSetting(nameof(HasDeletedGoogleDeprecatedContacts), value);
      }
    }

    /// <summary>
    /// Only assigning a new collection writes the store. Calling Add or Remove on the returned
    /// collection changes the field in memory, and that change is lost at the next Load. For
    /// example, {3, 17} is stored as "3,17", and an empty collection is stored as "", which Load
    /// reads back as empty.
    /// </summary>
    public ObservableCollection<int> ExcludedCategories
    {
      get => excludedCategories;
      set
      {
        excludedCategories = value;
        _settings.SetSetting(nameof(ExcludedCategories), string.Join(",", value.Select(id => id.ToString(CultureInfo.InvariantCulture))));
      }
    }

    /// <summary>
    /// The push channel URI the notification server last accepted.
    /// </summary>
    public string DeviceNotificationUri
    {
      get => deviceNotificationUri;
      set
      {
        deviceNotificationUri = value;
        _settings.SetSetting(nameof(DeviceNotificationUri), value);
      }
    }

    public int? DefaultAppointmentReminderInMinutes
    {
      get => defaultAppointmentReminderInMinutes;
      set
      {
        defaultAppointmentReminderInMinutes = value;
        _settings.SetSetting(nameof(DefaultAppointmentReminderInMinutes), value);
      }
    }

    public int? DefaultWholeDayAppointmentReminderInMinutes
    {
      get => defaultWholeDayAppointmentReminderInMinutes;
      set
      {
        defaultWholeDayAppointmentReminderInMinutes = value;
        _settings.SetSetting(nameof(DefaultWholeDayAppointmentReminderInMinutes), value);
      }
    }

    public int DefaultAppointmentLengthInMinutes
    {
      get => defaultAppointmentLengthInMinutes;
      set
      {
        defaultAppointmentLengthInMinutes = value;
        _settings.SetSetting(nameof(DefaultAppointmentLengthInMinutes), value);
      }
    }

    /// <summary>
    /// Provider calendar id preselected for a new appointment; null when none is chosen.
    /// </summary>
    public string DefaultCalendarID
    {
      get => defaultCalendarID;
      set
      {
        defaultCalendarID = value;
        _settings.SetSetting(nameof(DefaultCalendarID), value);
      }
    }

    /// <summary>
    /// The counter is not incremented here. Each increment made through the property writes the
    /// store, so the count survives restarts.
    /// </summary>
    public int AppointmentOpenCount
    {
      get => appointmentOpenCount;
      set
      {
        appointmentOpenCount = value;
        _settings.SetSetting(nameof(AppointmentOpenCount), value);
      }
    }

    public bool PremiumPurchased
    {
      get => premiumPurchased;
      set
      {
        premiumPurchased = value;
        _settings.SetSetting(nameof(PremiumPurchased), value);
      }
    }

    /// <summary>
    /// When on, reminder notifications leave out the appointment details.
    /// </summary>
    public bool NotificationDataIsSensitive
    {
      get => notificationDataIsSensitive;
      set
      {
        notificationDataIsSensitive = value;
        _settings.SetSetting(nameof(NotificationDataIsSensitive), value);
      }
    }

    /// <summary>
    /// These three properties are read from their services on every access. They are not cached, so
    /// Load does not touch them.
    /// </summary>
    public bool IsFirstStartup => _applicationInfo.IsFirstStartup;

    public DateTime FirstStartupDateTime => _applicationInfo.FirstStartupDateTime;

    public bool HttpsOnly => _networkSettings.HttpsOnly;

    /// <summary>
    /// The hour the day and week views scroll to first.
    /// </summary>
    public int DayStartHour
    {
      get => dayStartHour;
      set
      {
        dayStartHour = value;
        _settings.SetSetting(nameof(DayStartHour), value);
      }
    }

    public SizeSetting HourSize
    {
      get => hourSize;
      set
      {
        hourSize = value;
        _settings.SetSetting(nameof(HourSize), (int)value);
      }
    }

    /// <summary>
    /// Counts the checks for deprecated Microsoft accounts.
    /// </summary>
    public int ShowMSDeprecatedAPI
    {
      get => showMSDeprecatedAPI;
      set
      {
        showMSDeprecatedAPI = value;
        _settings.SetSetting(nameof(ShowMSDeprecatedAPI), value);
      }
    }
  }

  /// <summary>
  /// Stored by the HourSize setter as 0, 1 or 2, so reordering or inserting members changes what
  /// saved values mean.
  /// </summary>
  public enum SizeSetting
  {
    Small,
    Medium,
    Large
  }
  /// <summary>
  /// Stored by its int value, so new palettes belong after the existing members to keep saved
  /// choices intact.
  /// </summary>
  public enum ColorPaletteType
  {
    Classic,
    Modern
  }

}
