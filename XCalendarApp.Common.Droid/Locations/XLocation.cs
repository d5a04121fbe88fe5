/*
 * Android location preferences: Venue is the default, and the options are Venue then
 * WhatsAppLocation, in that order, in a new list on each call.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Locations;
using XCalendarApp.Common.Locations;

namespace XCalendarApp.Common.Droid.Locations
{
	public class XLocation : XLocationBase
	{
		protected override LocationPreference Default => LocationPreference.Venue;

		public override List<LocationPreference> GetPreferenceOptions()
		{
			var options = new List<LocationPreference>();
			options.Add(LocationPreference.Venue);
			options.Add(LocationPreference.WhatsAppLocation);
			return options;
		}
	}
}
