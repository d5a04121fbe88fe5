/*
 * Builds the list of themes offered in a theme-picker dialog. The constructor asks the dependency
 * service for the device OS and the current system theme. It then creates a light and a dark plain
 * theme, followed by a blue theme and ten picture themes. Every ThemeVM holds the same callback,
 * and selecting one passes that ThemeVM back to it. ThemeVM also turns its black-or-white text
 * choices into colours through ThemeController and exposes static preview strings.
 * SelectThemeDialogVM is the concrete type and only forwards the callback to the base.
 */
using System;
using System.Collections.Generic;
using BraneLin.Apps.Common.ApplicationThemes;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Drawing;
using BraneLin.Apps.Common.Platform;
using PrideTia.Apps.ViewModels.Colors;
using PrideTia.Apps.ViewModels.Dialogs;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Themes;

namespace XCalendarApp.ViewModels.Dialogs.Settings
{
	/// <summary>
	/// Builds the fixed set of selectable themes; each one carries the same selection callback.
	/// </summary>
	public abstract class SelectThemeDialogBase : DialogVMBase
	{
		/// <summary>
		/// The callback is not checked here. If it is null, each ThemeVM stores null and selecting
		/// it does nothing, because OnSelectCommand uses a null-conditional invoke.
		/// </summary>
		public SelectThemeDialogBase(Action<ThemeVM> onSelect)
		{
			// The dialog title is the localized string for the key SelectTheme.
			Title = Localizer.GetString("SelectTheme");

			// On iOS the light theme uses a darker grey background than on other platforms.
			var isIOS = XDependencyService.Get<IDeviceInfo>().GetOSType() == OSType.iOS;
			// Any system theme other than Light counts as not light, so the light theme is placed
			// first. For example, a Light system yields dark then light at indices 0 and 1, while
			// any other value yields light then dark.
			var isThemeLight = XDependencyService.Get<IApplicationThemes>().GetCurrentSystemTheme() == ApplicationThemeType.Light;

			// Black header and chrome text sit on a white chrome bar, and only the background
			// colour depends on the OS check above.
			var lightTheme = new ThemeVM
			{
				OnSelect = onSelect,
				BackgroundPicture = BackgroundPictureType.None,
				HeaderText = ColorBlackWhite.Black,
				ChromeText = ColorBlackWhite.Black,
				BackgroundColor = isIOS ? Color.Gainsboro : Color.WhiteSmoke,
				ChromeBackgroundColorTransparant = false,
				ChromeBackgroundColor = Color.White
			};

			// Both the text colours are white, and the two background colours come from the
			// XColors dark palette rather than named system colours.
			var darkTheme = new ThemeVM
			{
				OnSelect = onSelect,
				BackgroundPicture = BackgroundPictureType.None,
				HeaderText = ColorBlackWhite.White,
				ChromeText = ColorBlackWhite.White,
				BackgroundColor = XColors.DarkThemeBlackSecondary,
				ChromeBackgroundColorTransparant = false,
				ChromeBackgroundColor = XColors.DarkThemeBlack
			};

			// The plain theme opposite to the current system theme is listed first, then the one
			// that matches it, then the blue and picture themes.
			Themes = new List<ThemeVM>()
			{
				isThemeLight ? darkTheme : lightTheme,
				isThemeLight ? lightTheme : darkTheme,
				new ThemeVM
				{
					OnSelect = onSelect,
					BackgroundPicture = BackgroundPictureType.None,
					HeaderText = ColorBlackWhite.White,
					ChromeText = ColorBlackWhite.Black,
					BackgroundColor = Color.DodgerBlue,
					ChromeBackgroundColorTransparant = false,
					ChromeBackgroundColor = Color.White
				},
				new ThemeVM
				{
					OnSelect = onSelect,
					BackgroundPicture = BackgroundPictureType.CherryBlossom,
					HeaderText = ColorBlackWhite.Black,
					ChromeText = ColorBlackWhite.Black,
					BackgroundColor = Color.White,
					ChromeBackgroundColorTransparant = true,
					ChromeBackgroundColor = Color.WhiteSmoke
				},
				new ThemeVM
				{
					OnSelect = onSelect,
					BackgroundPicture = BackgroundPictureType.Water,
					HeaderText = ColorBlackWhite.White,
					ChromeText = ColorBlackWhite.Black,
					BackgroundColor = Color.White,
					ChromeBackgroundColorTransparant = true,
					ChromeBackgroundColor = Color.LightGray
				},
				new ThemeVM
				{
					OnSelect = onSelect,
					BackgroundPicture = BackgroundPictureType.Surfer,
					HeaderText = ColorBlackWhite.White,
					ChromeText = ColorBlackWhite.Black,
					BackgroundColor = Color.White,
					ChromeBackgroundColorTransparant = true,
					ChromeBackgroundColor = Color.White
				},
				new ThemeVM
				{
					OnSelect = onSelect,
					BackgroundPicture = BackgroundPictureType.Frog,
					HeaderText = ColorBlackWhite.White,
					ChromeText = ColorBlackWhite.Black,
					BackgroundColor = Color.White,
					ChromeBackgroundColorTransparant = true,
					ChromeBackgroundColor = Color.LightGray
				},
				new ThemeVM
				{
					OnSelect = onSelect,
					BackgroundPicture = BackgroundPictureType.Dandelions,
					HeaderText = ColorBlackWhite.White,
					ChromeText = ColorBlackWhite.Black,
					BackgroundColor = Color.White,
					ChromeBackgroundColorTransparant = true,
					ChromeBackgroundColor = Color.LightGray
				},
				new ThemeVM
				{
					OnSelect = onSelect,
					BackgroundPicture = BackgroundPictureType.Impala,
					HeaderText = ColorBlackWhite.White,
					ChromeText = ColorBlackWhite.Black,
					BackgroundColor = Color.White,
					ChromeBackgroundColorTransparant = true,
					ChromeBackgroundColor = Color.Cornsilk
				},
				new ThemeVM
				{
					OnSelect = onSelect,
					BackgroundPicture = BackgroundPictureType.Autumn,
					HeaderText = ColorBlackWhite.White,
					ChromeText = ColorBlackWhite.Black,
					BackgroundColor = Color.White,
					ChromeBackgroundColorTransparant = true,
					ChromeBackgroundColor = Color.LightGray
				},
				new ThemeVM
				{
					OnSelect = onSelect,
					BackgroundPicture = BackgroundPictureType.Glitter,
					HeaderText = ColorBlackWhite.White,
					ChromeText = ColorBlackWhite.White,
					BackgroundColor = Color.White,
					ChromeBackgroundColorTransparant = true,
					ChromeBackgroundColor = Color.DarkGray
				},
				new ThemeVM
				{
					OnSelect = onSelect,
					BackgroundPicture = BackgroundPictureType.Clock,
					HeaderText = ColorBlackWhite.White,
					ChromeText = ColorBlackWhite.White,
					BackgroundColor = Color.White,
					ChromeBackgroundColorTransparant = true,
					ChromeBackgroundColor = Color.Gray
				},
				new ThemeVM
				{
					OnSelect = onSelect,
					BackgroundPicture = BackgroundPictureType.Bridge,
					HeaderText = ColorBlackWhite.White,
					ChromeText = ColorBlackWhite.Black,
					BackgroundColor = Color.White,
					ChromeBackgroundColorTransparant = true,
					ChromeBackgroundColor = Color.White
				},
			};
		}

		/// <summary>
		/// After construction this holds twelve entries: two plain, one blue and ten picture
		/// themes. It has a public setter, so the whole list can be replaced later.
		/// </summary>
		public List<ThemeVM> Themes { get; set; }


		/// <summary>
		/// Each instance describes one selectable theme together with its preview colours and text.
		/// </summary>
		public class ThemeVM
		{
			/// <summary>
			/// This is a public field rather than a property. The constructor assigns it, and
			/// OnSelectCommand reads it.
			/// </summary>
			public Action<ThemeVM> OnSelect;

			public BackgroundPictureType BackgroundPicture { get; set; }
			/// <summary>
			/// HeaderText and ChromeText are internal, so code outside the assembly sees only the
			/// resolved HeaderTextColor and ChromeTextColor.
			/// </summary>
			internal ColorBlackWhite HeaderText { get; set; }
			internal ColorBlackWhite ChromeText { get; set; }

			/// <summary>
			/// Turns the black or white choice into a concrete colour through ThemeController.
			/// </summary>
			public Color HeaderTextColor
			{
				// The colour is recomputed on every read and never cached, so a changed HeaderText
				// shows on the next get.
				get => ThemeController.MakeDarkLightColor(HeaderText);
			}

			public Color ChromeTextColor
			{
				// ChromeTextColor resolves ChromeText the same way, on every read.
				get => ThemeController.MakeDarkLightColor(ChromeText);
			}

			public Color BackgroundColor { get; set; }

			/// <summary>
			/// In the list built above this is false for the two plain themes and the blue one. It
			/// is true for every picture theme.
			/// </summary>
			public bool ChromeBackgroundColorTransparant { get; set; }

			public Color ChromeBackgroundColor { get; set; }

			/// <summary>
			/// Selection only reports this theme to the callback; closing or saving is left to the
			/// caller.
			/// </summary>
			public void OnSelectCommand()
			{
				// Passing this lets one shared handler tell which of the twelve themes was picked.
				OnSelect?.Invoke(this);
			}

			/// <summary>
			/// The preview header shows today's weekday and day number, e.g. "Monday 3", and
			/// ChromeText1String shows the month name.
			/// </summary>
			public static string HeaderTextString => AppDateTime.Today.ToString("dddd d");

			/// <summary>
			/// The MMMM pattern yields the full month name for today. Like HeaderTextString, it is
			/// static and shared by all themes.
			/// </summary>
			public static string ChromeText1String => AppDateTime.Today.ToString("MMMM");

			/// <summary>
			/// Preview labels are fixed numbers and do not follow the real date.
			/// </summary>
			public static string ChromeText2String => "7";

			public static string ChromeText3String => "8";

			public static string ChromeText4String => "9";
		}
	}

	public class SelectThemeDialogVM : SelectThemeDialogBase
	{
		/// <summary>
		/// The base class is abstract, so this is the type that gets instantiated. It adds no
		/// behaviour and only passes the callback to the base constructor.
		/// </summary>
		public SelectThemeDialogVM(Action<ThemeVM> onSelect) : base(onSelect)
		{
		}
	}
}
