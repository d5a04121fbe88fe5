/*
 * Looks up a category's color ID, then resolves it to a color in the active palette.
 */
using XCalendarApp.Common.Colors;
using XCalendarApp.Model.Settings;

namespace XCalendarApp.Native.ViewModels.Colors
{
	public class CategoryColors
	{
		public static XColor GetColor(int categoryID)
		{
			return CalendarColors.GetColor(Category.GetColorID(categoryID));
		}
	}
}
