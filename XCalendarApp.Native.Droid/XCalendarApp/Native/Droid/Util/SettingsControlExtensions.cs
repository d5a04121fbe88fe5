using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.Drawing;
using Controls;
using PrideTia.Apps.ViewModels.Common;

namespace XCalendarApp.Native.Droid.Util
{
    /// <summary>
    /// Binds a control of a settings screen to a view-model value: the control is found in the
    /// layout and shows the current value before its change handler is attached, so the value it
    /// starts with is not written back to the view model. WhenPropertyChanged brings it up to
    /// date when the view model changes the value.
    /// </summary>
    public static class SettingsControlExtensions
    {
        /// <summary>
        /// Every choice goes to setSelected as an item of the list; like the other spinner
        /// handlers, without the global exception handler around it.
        /// </summary>
        public static SettingsStringSpinner BindSettingsStringSpinner<T>(this View layout, int id, List<T> items, T selectedItem, Action<T> setSelected)
        {
            SettingsStringSpinner spinner = layout.FindViewById<SettingsStringSpinner>(id)!;
            spinner.SetItems(items, selectedItem);
            spinner.SelectedItemChanged += (object obj) => setSelected((T)obj);
            return spinner;
        }

        public static Switch BindSwitch(this View layout, int id, bool isChecked, Action<bool> setChecked)
        {
            Switch settingSwitch = layout.FindViewById<Switch>(id)!;
            settingSwitch.Checked = isChecked;
            settingSwitch.CheckedChange += (object? sender, CompoundButton.CheckedChangeEventArgs e) => TryCatch.Run(() => setChecked(e.IsChecked));
            return settingSwitch;
        }

        public static ButtonColorPicker BindButtonColorPicker(this View layout, int id, List<ColorVM> allColors, Color selectedColor, Action<Color> setColor)
        {
            ButtonColorPicker colorPicker = layout.FindViewById<ButtonColorPicker>(id)!;
            colorPicker.AllColors = allColors;
            colorPicker.SelectedColor = selectedColor;
            colorPicker.NewColorSelected += (Color color) => TryCatch.Run(() => setColor(color));
            return colorPicker;
        }

        public static Button BindButton(this View layout, int id, Action onClick)
        {
            Button button = layout.FindViewById<Button>(id)!;
            button.Click += (object? sender, EventArgs e) => TryCatch.Run(onClick);
            return button;
        }

        /// <summary>
        /// Runs update each time the view model reports the named property changed, so a control
        /// follows a value the view model sets itself (a picked theme, a refused choice).
        /// </summary>
        public static void WhenPropertyChanged(this INotifyPropertyChanged viewModel, string propertyName, Action update)
        {
            viewModel.PropertyChanged += (object? sender, PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName == propertyName)
                {
                    TryCatch.Run(update);
                }
            };
        }
    }
}
