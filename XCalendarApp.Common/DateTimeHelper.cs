/*
 * Shared day-month-year date pattern with time and UTC offset.
 */
namespace XCalendarApp.Common
{
  public static class DateTimeHelper
  {
    public const string FormatCompleteDate = "dd-MM-yyyyTHH:mm:sszzz";
  }
}
