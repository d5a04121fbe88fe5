/*
 * View model for choosing a week view layout. It offers three layout items, each holding the
 * caller's callback. Choosing an item notifies the callback, stores the layout as the default in
 * WeekViewSettings, resets the main views and closes the dialog. Static theme properties let each
 * item preview the layout with the current theme.
 */
using BraneLin.Apps.Common.Drawing;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Dialogs;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.ViewModels.Themes;
using XCalendarApp.ViewModels.Views.WeekView.Settings;
using System;
using System.Collections.Generic;

namespace XCalendarApp.ViewModels.Dialogs.Settings
{
	public class SelectWeekViewTypeDialogVM : DialogVMBase
	{
		public List<WeekViewTypeVM> WeekViewTypes { get; set; }

		public SelectWeekViewTypeDialogVM(Action<WeekViewType> onSelect)
		{
			Title = Localizer.GetString("SelectWeekViewType");

			WeekViewTypes = new()
			{
				new()
				{
					WeekViewType = WeekViewType.ColumnsWithSubRows,
					OnSelect = onSelect
				},

				new()
				{
					WeekViewType = WeekViewType.RowsWithSubColumns,
					OnSelect = onSelect
				},

				new()
				{
					WeekViewType = WeekViewType.Columns8,
					OnSelect = onSelect
				},
			};
		}


		public class WeekViewTypeVM : VMBase
		{
			public Action<WeekViewType> OnSelect;

			/// <summary>
			/// These properties are static, so every item reads the same live values from
			/// ThemeController.
			/// </summary>
			public static Color ChromeTextColor => ThemeController.MakeDarkLightColor(ThemeController.Instance.ChromeTextColor);
			public static BackgroundPictureType BackgroundImage => ThemeController.Instance.BackgroundPictureType;
			public static Color BackgroundColor => ThemeController.Instance.BackgroundColor;
			public static bool ChromeBackgroundColorTransparant => ThemeController.Instance.ChromeBackgroundColorTransparant;
			public static Color ChromeBackgroundColor => ThemeController.Instance.ChromeBackgroundColor;

			public WeekViewType WeekViewType { get; set; }


			public void OnSelectCommand()
			{
				OnSelect?.Invoke(WeekViewType);
				// The callback runs before the new default is stored and the views are reset.
				WeekViewSettings.Instance.DefaultWeekViewType = WeekViewType;
				MainVM.Instance.ResetViews();
				// The null-forgiving operator assumes a navigator is attached once the dialog is
				// showing.
				Navigator!.CloseDialog();
			}
		}
	}
}
