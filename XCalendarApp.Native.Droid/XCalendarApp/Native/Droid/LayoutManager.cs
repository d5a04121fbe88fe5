/*
 * Holds pixel sizes for the Android calendar views and widgets as static fields. Each field is
 * computed once when the class is first used, either by converting dp values or by reading
 * dimension resources from the application context. Several dp values depend on IsLargeDevice,
 * which queries the device info service once, lazily.
 */
using System;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Platform;
using PrideTia.Apps.Native.Droid.Util;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.Native.Droid
{
	public class LayoutManager : PrideTia.Apps.Native.Droid.LayoutManagerBase
	{
		/// <summary>
		/// Declared before every field that reads IsLargeDevice; static initializers run in textual
		/// order, so moving it below them would leave it null when they run. The device info
		/// service must be registered before any static member here is first touched.
		/// </summary>
		private static Lazy<bool> isLargeDevice = new Lazy<bool>(() => XDependencyService.Get<IDeviceInfo>().FormFactor == FormFactorType.Large);

		public static readonly int Size1dp = PixelHelper.DipToPixels(1);
		public static readonly int Size2dp = PixelHelper.DipToPixels(2);

		public static readonly int SubHeaderHeight = PixelHelper.DipToPixels(24);
		/// <summary>
		/// Large devices use 24 dp and others 18 dp, chosen once at type initialization; a later
		/// change of form factor isn't picked up.
		/// </summary>
		public static readonly int MonthViewSubHeaderHeight = PixelHelper.DipToPixels(IsLargeDevice ? 24 : 18);
		public static readonly int LeftContentMarginWidth = GetDimensionInPixels(Resource.Dimension.left_content_margin_width);
		public static readonly int AppointmentTextSize = GetDimensionInPixels(Resource.Dimension.appointment_text_size);
		public static readonly int TitleHeight = GetDimensionInPixels(Resource.Dimension.dialog_title_height);
		public static readonly int SubtitleHeight = GetDimensionInPixels(Resource.Dimension.dialog_subtitle_height);
		public static readonly int EmojiSize = GetDimensionInPixels(Resource.Dimension.emoji_size);

		public static readonly int AppointmentCornerRadius = PixelHelper.DipToPixels(3);
		public static readonly int MonthWeekDayTextMarginLeft = GetDimensionInPixels(Resource.Dimension.month_week_day_text_margin_left);
		public static readonly int DayTextPaddingLeft = GetDimensionInPixels(Resource.Dimension.day_text_padding_left);

		public static readonly int ListViewMonthColumnWidth = PixelHelper.DipToPixels(IsLargeDevice ? 36 : 28);

		public static readonly int YearViewMargin = PixelHelper.DipToPixels(IsLargeDevice ? 3 : 1);

		// Widget
		public static readonly int WidgetMonthHeaderHeight = GetDimensionInPixels(Resource.Dimension.widget_month_header_height);
		public static readonly int WidgetMonthSubHeaderHeight = GetDimensionInPixels(Resource.Dimension.widget_month_subheader_height);
		public static readonly int WidgetMonthDayHeaderHeight = GetDimensionInPixels(Resource.Dimension.widget_month_dayheader_height);
		public static readonly int WidgetMonthMinAppointmentHeight = GetDimensionInPixels(Resource.Dimension.widget_month_min_appointment_height);

		public static bool IsLargeDevice
		{
			get
			{
				return isLargeDevice.Value;
			}
		}

		private static readonly int MinUurHoogteSmall = PixelHelper.DipToPixels(24);
		private static readonly int MinUurHoogteMedium = PixelHelper.DipToPixels(28);
		private static readonly int MinUurHoogteLarge = PixelHelper.DipToPixels(44);

		/// <summary>
		/// Maps the three SizeSetting values to their precomputed heights; any other value, such as
		/// an undefined number cast to SizeSetting, throws ArgumentException.
		/// </summary>
		public static int GetMinUurHoogte(SizeSetting size)
		{
			switch (size)
			{
				case SizeSetting.Small:
					return MinUurHoogteSmall;
				case SizeSetting.Medium:
					return MinUurHoogteMedium;
				case SizeSetting.Large:
					return MinUurHoogteLarge;
			}

			throw new ArgumentException();
		}

		/// <summary>
		/// GetDimensionPixelSize converts the resource to whole pixels for the current display,
		/// rounding and keeping any non-zero size at least one pixel.
		/// </summary>
		private static int GetDimensionInPixels(int resId)
		{
			return Android.App.Application.Context.Resources.GetDimensionPixelSize(resId);
		}
	}

}
