/*
 * Choices for showing times in 24-hour or 12-hour AM/PM form.
 */
namespace XCalendarApp.Common.DateTimes
{
    public enum TimeDisplayFormat
    {
        Hours24,
        Hours12AmPm,
    }
}
