/*
 * Decides whether a user falls in the group that must pay for the premium version. A user
 * qualifies when the application ID is not on a fixed exclusion list, the home region is in a
 * fixed country list, and the first app start came after that region's release date. The static
 * constructor fixes the release date once per process from the home region and whether the device
 * has a small form factor. The country check reads the home region again on every call, so a
 * region change after startup leaves the date stale.
 */
using System;
using System.Collections.Generic;
using XCalendarApp.Common;
using XCalendarApp.Common.Settings;
using BraneLin.Apps.Common.Platform;
using XCalendarApp.Common.Regions;

namespace XCalendarApp.ApplicationControl.Payment
{
	public static class UserPayment
	{
		/// <summary>
		/// Cut-off compared against first startup; it is set only in the static constructor and not
		/// changed afterwards.
		/// </summary>
		private static DateTime releaseDate;
		private static List<string> premiumFeaturePayingCountries;
		
		static UserPayment()
		{
            // This must list the same regions that both switches below name; a region listed here
            // but missing from a switch gets the default date instead.
            premiumFeaturePayingCountries = new List<string>()
			{
				"NZ", 
				"AU",
				"NL",
				"GB",
				"DE",
				"FR",
				"CA",
				"IT",
				"AT",
				"CH",
				"BE",
				"DK",
				"SE",
				"US",
				"JP",
				"ES",
				"FI",
				"IE",
				"CN",
				"KR"
       		};

            var homeRegion = RegionHelper.GetHomeRegion();

            // Small form factor devices follow their own release table; other devices use the
            // first one.
            if (!IsWindowsPhoneUser())
            {
                switch (homeRegion)
                {
                    // NZ gets the earliest date in either table, so on larger devices practically
                    // every NZ install counts as new.
                    case "NZ":
                        releaseDate = new DateTime(1900, 1, 1);
                        break;
                    case "AU":
                        releaseDate = new DateTime(2016, 1, 14);
                        break;
                    // Stacked case labels fall through to share the date set below them.
                    case "NL":
                    case "GB":
                        releaseDate = new DateTime(2016, 1, 20);
                        break;
                    case "DE":
                    case "FR":
                    case "CA":
                    case "IT":
                    case "AT":
                    case "CH":
                    case "BE":
                    case "DK":
                    case "SE":
                    case "US":
                    case "JP":
                    case "ES":
                    case "FI":
                    case "IE":
                        releaseDate = new DateTime(2016, 2, 15);
                        break;
                    case "CN" :
                        releaseDate = new DateTime(2016, 4, 18);
                        break;
                    case "KR":
                        releaseDate = new DateTime(2016, 5, 2);
                        break;
                    // Regions outside the country list land here; they already fail the country
                    // check, so this date only matters if the list and the switch get out of step.
                    default:
                        releaseDate = new DateTime(2099, 1, 1);
                        break;
                }
            }
            else
            {
                // On small devices the regions form two groups: one date for NZ and AU, and a
                // later one for the rest.
                switch (homeRegion)
                {
                    case "NZ":
                    case "AU":
                        releaseDate = new DateTime(2016, 4, 11);
                        break;
                    case "NL":
                    case "GB":
                    case "DE":
                    case "FR":
                    case "CA":
                    case "IT":
                    case "AT":
                    case "CH":
                    case "BE":
                    case "DK":
                    case "SE":
                    case "US":
                    case "JP":
                    case "ES":
                    case "FI":
                    case "IE":
                    case "CN" :
                    case "KR":
                        releaseDate = new DateTime(2016, 4, 25);
                        break;
                    // Same role as the default in the other table.
                    default:
                        releaseDate = new DateTime(2099, 1, 1);
                        break;
                }
            }
		}

		/// <summary>
		/// Matches the stored application ID exactly against a fixed list; a match removes the user
		/// from the paying group regardless of region or install date.
		/// </summary>
		private static bool IsExcludedUser()
		{
            var appId = ApplicationSettings.Instance.ApplicationID;
			switch (appId) 
			{
                    case "1debc114-34df-4e2d-a647-4db2fc117d09":    // Testgeraet2
                    case "36470d70-a5f9-4d79-8b07-8daf8b2dc0bf":    // Testgeraet 1 Lumia 930
                    case "c9bde26f-0996-45dd-9a7b-ebdbfc23a240":
                    case "7df474fa-c841-42f6-90b1-13a82f76577e":    // Nachwuchstestgerät Windows Surface 2
                    case "70c9028f-6351-40e3-9157-cc4b3b6fc89b":    // Nexus 5
                    case "83dec025-4c56-45c5-a1e3-732b7d3f2680":    // Testgeraet 2
                    case "74ee646b-3a64-4f37-9e2a-5dbe3f0ca20a":
                    case "e724973c-532a-4af2-97d5-bc4734de61cd":    // Surface
                    case "66d75768-ofe2-4b05-8231-b4498ffa7e2e":    // Testgeraet 3
                    case "16f9fed5-2f8f-456e-901e-98989336d2b5":    // e570S
                    case "889ac068-f943-4aea-8f0f-cf6853d2084b":    // Acer T110
                    case "ba64319e-da9d-4ba6-877b-a1df3238cbcc":    // Tatom
                    case "d5d549df-cb88-4c6b-af60-d6b3c577514b":    // Acer W510
                    case "00ecfe0e-2f24-4dd9-bf04-610496b5d5fd":    // HP Elitebook
                    case "6be661d6-b98d-4658-91c7-b9a8f8607440":    // Retail
                    case "13aafe8f-5198-4aa5-957e-bc0cfd5dafd6":    // Lumia950
                    case "79298a99-31da-47ab-b14e-e64b3b44778b":    // Note3 LTE
                    case "8ff344e7-0fc9-4686-b615-1ce20cb28759":    // Note3 WiFi
                    case "39980e27-ddf7-4bf6-8192-24c6c14fe403":    // neuer Laptop
                    case "15357abb-a693-4265-8e75-a791cf70ae92":    // hybrid-PC
                    case "ac12f352-ce16-45e8-bb9a-7eafb600504c":    // Tablet
                    case "8e67bb7d-c8b8-4b3d-98e3-f851a1e777b2":    // Nov 14, 2014
                    case "91dcf40f-15e8-4bf0-928e-81adc95e2d68":    // Nov 26, 2014
                    case "46d055a7-df0a-4d3a-9d69-0f2913be1b3e":    // Nov 30, 2014
                    case "dad0bbb1-4ce5-4f9d-8823-441811487a8b":    // Dec 27, 2014
                    case "956b5fb5-1d73-4eca-9ac5-9eba758ff6f5":    // Jan 07, 2015
                    case "77eb2d7b-8ec6-4bc5-ae18-8bfdc78e6bf3":    // Jan 07, 2015
                    case "fb469501-6e20-4e50-b4da-68243a9ce806":    // Jan 07, 2015
                    case "b3c47da7-efb8-478c-8b32-f189c1b8525d":    // Jan 07, 2015
                    case "6d32cc9a-3f10-4bc8-887c-b323feef0473":    // Jan 07, 2015
                    case "dcac1c2f-781e-4f4b-808a-a1b7b6a0a89c":    // Jan 08, 2015
                    case "57eba775-a443-48d4-83cf-7de842bae4db":    // Jan 08, 2015
                    case "c203908c-5949-4d47-8e7e-5c5df1460ec0":    // Jan 08, 2015
                    case "0cf3736f0dcae-4de0-8331-c053fd5588fe":    // Jan 08, 2015
                    case "a3e3137c-d416-4f13-93f6-709333ecbe08":    // Jan 09, 2015
                    case "6299fc81-c393-4828-9236-0cc44f5d8c3b":    // Jan 11, 2015
                    case "94ee9037-a3d2-49b6-a57a-bab09ce09234":    // Nexus 7
                    case "7bc3bdb0-0abb-4359-9348-7b166f277575":    // Galaxy Tablet 2014
                    case "f69f434a-86ab-44ae-af6b-1465aa42613c":    // testdevice 1
                    case "6890906d-2ba9-49a6-912a-7152a040689d":
                    case "bdd09969-bfa6-4e57-af5d-eb1cff33d9fa":		// 15/1/2016
				// Every listed ID falls through to this single result.
				return true;
				
				// A null, empty or unlisted ID is not excluded.
				default:
					return false;
			}
		}

		private static bool IsNewUser()
		{
			// The comparison is strict: a first startup equal to the release date does not count
			// as new, while one a second later does.
			return (ApplicationSettings.Instance.FirstStartupDateTime > releaseDate);
		}

		private static bool IsWindowsPhoneUser()
		{
            // Treats a small form factor as this case; the result chooses which release table the
            // constructor uses.
            return DeviceInfo.FormFactor == FormFactorType.Small;
		}
		
		private static bool IsUserInPremiumVersionPayingCountry()
		{
            var homeRegion = RegionHelper.GetHomeRegion();
            // Case-sensitive list lookup; a region not in the list, null included, returns false.
            return premiumFeaturePayingCountries.Contains(homeRegion);
		}
		
		public static bool IsPremiumVersionPayingUser()
		{
			// Evaluated left to right with short-circuiting, so the exclusion list is checked
			// first and the date comparison last.
			return !IsExcludedUser() && IsUserInPremiumVersionPayingCountry() && IsNewUser();
		}
	}
}
