/*
 * Chooses whether times are shown on a 24-hour clock or a 12-hour AM/PM clock.
 */
namespace BraneLin.Apps.Common.Types;

public enum TimeDisplayFormat
{
	Hours24,
	Hours12AmPm,
}
