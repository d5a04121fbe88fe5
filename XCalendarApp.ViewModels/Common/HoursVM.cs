/*
 * Builds four tables of hour labels once and hands out the one matching the user's time format and
 * the device size.
 */
using System;
using BraneLin.Apps.Common.DateTimes;
using BraneLin.Apps.Common.Extensions;
using BraneLin.Apps.Common.Platform;
using PrideTia.Apps.ViewModels.Common;
using XCalendarApp.Common;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.ViewModels.Common;

public class HoursVM
{

	private static string[] hours24Small { get; set; }
	private static string[] hours24Large { get; set; }
	private static string[] hoursAmPmSmall { get; set; }
	private static string[] hoursAmPmLarge { get; set; }

	/// <summary>
	/// Returns the shared arrays themselves, so a caller that writes into one changes the labels
	/// seen by every other caller.
	/// </summary>
	public static string[] Hours()
	{
		// Every form factor other than the large one gets the short labels.
		bool isSmallDevice = DeviceInfo.FormFactor != FormFactorType.Large;

		// if User wants the format of 24 hours then return 24hour array
		if (ApplicationSettings.Instance.TimeDisplayFormat == TimeDisplayFormat.Hours24)
		{
			if (isSmallDevice)
			{
				return hours24Small;
			}
			return hours24Large;
		}
		// else return AmPm array
		if (isSmallDevice)
		{
			return hoursAmPmSmall;
		}
		return hoursAmPmLarge;
	}


	static HoursVM()
	{
		hours24Small = new string[24];
		hours24Large = new string[24];
		hoursAmPmSmall = new string[24];
		hoursAmPmLarge = new string[24];

		for (int h = 0; h < 24; h++)
		{
			// Maps 0..23 onto a 12-hour clock: 0 and 12 both become 12 and 13 becomes 1, so index
			// 13 yields "1p" small and "1 PM" large, against "13" and "13:00" in 24-hour form.
			int hAmPm = h % 12;
			if (hAmPm == 0)
			{
				hAmPm = 12;
			}
			var AmPm = h >= 12 ? "PM" : "AM";

			hours24Small[h] = h.ToString();
			hours24Large[h] = h.ToString() + ":00";
			hoursAmPmSmall[h] = hAmPm.ToString() + StringExtensions.Left(AmPm, 1).ToLower();
			hoursAmPmLarge[h] = hAmPm.ToString() + " " + AmPm;
		}
	}
}
