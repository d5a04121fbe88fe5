using System;
using System.Collections.Generic;
using XCalendarApp.Common.Regions;

namespace XCalendarApp.Common.Features
{
    public class FeatureToggle
    {
		#region Fields

        /// <summary>
        /// The home region is upper-cased before the lookup, so entries here must be upper case to
        /// match.
        /// </summary>
        private static List<string> prideTiaIntegrationEnabledCountries = new List<string>()
            { "BT", "NL", "GB", "IT", "BE", "FR" };

        public enum FeatureType
        {
            PrideTiaIntegration
        }
		#endregion

		#region Static Methods

        public static bool IsFeatureEnabled(FeatureType feature)
        {
            // GetHomeRegion must not return null, because ToUpper is called on it. Every feature
            // other than PrideTiaIntegration is always off.
            string country = RegionHelper.GetHomeRegion();

            return feature == FeatureType.PrideTiaIntegration &&
                prideTiaIntegrationEnabledCountries.Contains(country.ToUpper());
        }

        #endregion


    }
}
