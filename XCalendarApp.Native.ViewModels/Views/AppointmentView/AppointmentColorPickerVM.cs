/*
 * Builds the colour choices for an appointment's colour dialog: the calendar's default colour
 * first, then one entry per appointment category, and records where the current choice sits in
 * that list. Every entry shares the caller's callback, so picking any entry reports its ID and
 * closes the dialog.
 */
using System.Collections.Generic;
using XCalendarApp.Common;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.Localization;
using XCalendarApp.Model.Settings;
using XCalendarApp.Native.ViewModels.Colors;
using XCalendarApp.Native.ViewModels.Dialogs;
using XCalendarApp.Native.ViewModels.Themes;

namespace XCalendarApp.Native.ViewModels.Views.AppointmentView
{
    public class AppointmentColorPickerVM : DialogVMBase
    {
        public class AppointmentColorVM : DialogVMBase
        {
            public int? ColorID { get; set; }

            public string Name { get; set; }

            public XColor TextColor
            {
                get
                {
                    // Taken from the current theme, so every entry has the same text colour,
                    // whatever its own Color is.
                    return ThemeController.Instance.GetAppointmentTextColor();
                }
            }

            public XColor Color { get; set; }

            public AppointmentColorVM(int? colorID, string name, XColor color, System.Action<int?> colorSelected)
            {
                ColorID = colorID;
                Name = name;
                Color = color;

                this.colorSelected = colorSelected;
            }

            private System.Action<int?> colorSelected;

            /// <summary>
            /// A null callback is skipped, but the dialog still closes.
            /// </summary>
            public void OnSelectCommand()
            {
                if (colorSelected != null)
                {
                    colorSelected(ColorID);
                }

                CloseDialog();
            }
        }

        public List<AppointmentColorVM> Colors { get; private set; } = new List<AppointmentColorVM>();

        public int SelectedColorPosition { get; private set; }


        public AppointmentColorPickerVM(XColor calendarDefaultColor, AccountType accountType, int? selectedColor, System.Action<int?> colorSelected)
        {
            // A null ID marks the calendar's default colour, and this entry is always at position
            // 0.
            Colors.Add(new AppointmentColorVM(null, "CalendarDefaultColor".L(), calendarDefaultColor, colorSelected));

            foreach (var cat in Category.GetAppointmentCategories())
            {
                // Category entries have an empty name; the category key is both their ID and the
                // key for their colour.
                Colors.Add(new AppointmentColorVM(cat.Key, "", CategoryColors.GetColor(cat.Key), colorSelected));
            }

            // FindIndex gives -1 when no entry's ID equals selectedColor; a null selectedColor
            // matches the default entry, giving 0.
            SelectedColorPosition = Colors.FindIndex((c => c.ColorID == selectedColor));
        }
    }


}
