/*
 * Builds the choices for an appointment color dialog: a first entry with a null ID that stands for
 * the calendar's default color, then one entry per category returned by the Categories service,
 * with that category's color. Every entry shares the caller's callback. Selecting an entry passes
 * its ID to that callback, null for the default, and then closes the dialog. SelectedColorPosition
 * is the index of the entry matching the current selection.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Drawing;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.ViewModels.Dialogs;
using XCalendarApp.Model.Settings;
using XCalendarApp.ViewModels.Colors;
using XCalendarApp.ViewModels.Themes;


namespace XCalendarApp.ViewModels.Views.AppointmentView;


public class AppointmentColorPickerVM : DialogVMBase
{
    #region AppointmentColorVM Class


    public class AppointmentColorVM : DialogVMBase
    {
        private Action<int?> colorSelected;


        public int? ColorID { get; set; }

        public string Name { get; set; } = null!;

        public Color TextColor => ThemeController.Instance.GetAppointmentTextColor();

        public Color Color { get; set; }



        public AppointmentColorVM(int? colorID, string name, Color color, Action<int?> colorSelected)
        {
            this.ColorID = colorID;

            this.Name = name;

            this.Color = color;

            this.colorSelected = colorSelected;
        }



        /// <summary>
        /// The callback runs before the dialog closes, so the caller sees the chosen ID while the
        /// dialog is still open.
        /// </summary>
        public void OnSelectCommand()
        {
            colorSelected?.Invoke(this.ColorID);

            CloseDialog();
        }
    }


    #endregion  


    public int SelectedColorPosition { get; private set; }

    public List<AppointmentColorVM> Colors { get; private set; } = new List<AppointmentColorVM>();



    public AppointmentColorPickerVM(Color calendarDefaultColor, AccountType accountType, int? selectedColor, Action<int?> colorSelected)
    {
        Colors.Add(new AppointmentColorVM(null, Localizer.GetString("CalendarDefaultColor"), calendarDefaultColor, colorSelected));

        var categoriyDict = XDependencyService.Get<Categories>().GetAppointmentCategories();

        foreach (var item in categoriyDict)
            Colors.Add(new AppointmentColorVM(item.Key, "", CategoryColors.GetColor(item.Key), colorSelected));

        // A null selectedColor matches the default entry at index 0. An ID with no matching
        // category makes FindIndex return -1.
        SelectedColorPosition = Colors.FindIndex(c => c.ColorID == selectedColor);
    }
}
