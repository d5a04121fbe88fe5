/*
 * Formats DateTime values as short time text, picking 12- or 24-hour output from the shared
 * application settings. The settings object is resolved once, lazily, through the dependency
 * service on the first formatting call. The format itself is reread on every call, so changing the
 * setting affects the next result.
 */
using System.Globalization;
using BraneLin.Apps.Common.Apps;
using BraneLin.Apps.Common.DateTimes;
using BraneLin.Apps.Common.DependencyServices;
using TimeDisplayFormat = BraneLin.Apps.Common.Types.TimeDisplayFormat;

namespace PrideTia.Apps.ViewModels.Extensions;

public static class TimeFormatExtensions {
   private static Lazy<ICommonApplicationSettings> _commonApplicationSettings = new(
      () => XDependencyService.Get<ICommonApplicationSettings>());

   private static TimeDisplayFormat CurrentTimeDisplayFormat => _commonApplicationSettings.Value.TimeDisplayFormat;

   private static string TimeFormatStringH {
      get {
         // The "%:" pattern formats only the culture's time separator, which is used here instead
         // of a literal colon.
         var colon = DateTime.Now.ToString("%:", DateTimeFormatInfo.CurrentInfo);

         // Every setting other than Hours24 gives 12-hour time with only the designator's first
         // letter. In en-US, 14:05 becomes "2:05p" after lowercasing.
         return CurrentTimeDisplayFormat != TimeDisplayFormat.Hours24 ? ("h" + colon + "mmt") : ("H" + colon + "mm");
      }
   }

   public static string ToTimeFormatH(this DateTime dt) {
      return dt.ToString(TimeFormatStringH).ToLower();
   }

   public static string ToTimeFormatHwithDayName(this DateTime dt) {
      return dt.DayOfWeek.GetDayName().ToLower() + " " + dt.ToString(TimeFormatStringH).ToLower();
   }

   public static string ToTimeFormat(this DateTime dt) {
      // Keeps the full designator with periods removed, so 14:05 in en-US gives "2:05 PM".
      return CurrentTimeDisplayFormat == TimeDisplayFormat.Hours24 ? dt.ToString("H:mm") : dt.ToString("h:mm") + dt.ToString(" tt").Replace(".", "");
   }
}
