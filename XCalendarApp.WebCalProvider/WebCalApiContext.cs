using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;
using System;
using System.Text.RegularExpressions;

namespace XCalendarApp.WebCalProvider
{
    public class WebCalApiContext
    {
        public string ServerUrl { get; private set; }

        public WebCalApiContext(AccountSecurityInfo accountSecurityInfo)
        {
            ServerUrl = accountSecurityInfo.ServerUrl;

            Regex regex = new Regex("webcal://", RegexOptions.IgnoreCase);
            ServerUrl = regex.Replace(ServerUrl, "http://");

            regex = new Regex("webcals://", RegexOptions.IgnoreCase);
            ServerUrl = regex.Replace(ServerUrl, "https://");
        }
    }
}
