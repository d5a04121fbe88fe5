/*
 * Exception carrying a price-retrieval status plus a localized dialog title and body ready to show
 * the user; NoInternet gets its own body text and every other status shares one generic text.
 */
using System;
using XCalendarApp.Common.Localization;

namespace XCalendarApp.Common.Features
{
    public class LicenseRetrievalException : Exception
    {
		#region Properties

        public PriceRetrievalStatusEnum Status { get; private set; }

        public string DialogTitle { get; private set; }

        public string DialogContent { get; private set; }

		#endregion

		#region C'tors

        public LicenseRetrievalException(PriceRetrievalStatusEnum status, string message)
            : base(message)
        {
            DialogTitle = Localizer.GetString("dlgNoLicenseInformation\\Title");

            Status = status;

            if(status == PriceRetrievalStatusEnum.NoInternet)
                DialogContent = Localizer.GetString("dlgNoLicenseInformation\\ContentNoInternet");
            else
                DialogContent = Localizer.GetString("dlgNoLicenseInformation\\ContentReasonUnknown");
        }

		#endregion
    }
}
