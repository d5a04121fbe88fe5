/*
 * Gets a category's color: Categories maps the category ID to a color ID, which CalendarColors
 * resolves under the active palette.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Drawing;
using XCalendarApp.Model.Settings;

namespace XCalendarApp.ViewModels.Colors;

public class CategoryColors
{
    public static Color GetColor(int categoryID)
    {
        Categories categoriesVm = XDependencyService.Get<Categories>();

        int colorID = categoriesVm.GetColorID(categoryID);

        return CalendarColors.GetColor(colorID);
    }
}
