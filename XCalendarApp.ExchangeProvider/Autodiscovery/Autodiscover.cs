using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Net.HttpClients;
using BraneLin.Apps.Common.Net.Types;

namespace XCalendarApp.ExchangeProvider.Autodiscovery
{
    /// <summary>
    /// Finds the EWS url of a mailbox with the plain-XML (POX) autodiscover protocol: the e-mail
    /// address is posted to the autodiscover endpoints of its domain, and the EwsUrl of the first
    /// answer that has one is taken.
    /// </summary>
    public class Autodiscover
    {
        private const string RequestNamespace = "http://schemas.microsoft.com/exchange/autodiscover/outlook/requestschema/2006";
        private const string ResponseNamespace = "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a";

        /// <summary>
        /// Tries https://domain/autodiscover/autodiscover.xml, then
        /// https://autodiscover.domain/autodiscover/autodiscover.xml. Returns null when neither
        /// gives an EwsUrl; a failing endpoint is logged and the next one is tried.
        /// </summary>
        public async Task<EwsInfo> DiscoverEwsUrl(string emailAddress, HttpCredential credential)
        {
            var domain = emailAddress.Substring(emailAddress.IndexOf('@') + 1);
            var urls = new[]
            {
                $"https://{domain}/autodiscover/autodiscover.xml",
                $"https://autodiscover.{domain}/autodiscover/autodiscover.xml"
            };

            var client = XDependencyService.Get<OneHttpClientFactory>().Create(XHttpClientRequirements.ServerCredentialAndNtlm, "text/xml", credential);

            foreach (var url in urls)
            {
                try
                {
                    var response = await client.ExecuteRequest(CancellationToken.None, url, HttpMethod.Post, CreateRequest(emailAddress), GetBasicAuthorization(credential));

                    var ewsUrl = XDocument.Parse(response.ResponseContent)
                        .Descendants(XName.Get("EwsUrl", ResponseNamespace))
                        .Select(e => e.Value)
                        .FirstOrDefault();
                    if (!string.IsNullOrEmpty(ewsUrl))
                        return new EwsInfo { Url = ewsUrl };
                }
                catch (Exception ex)
                {
                    Logger.LogWarning("Autodiscover " + url + " failed: " + ex.Message);
                }
            }

            return null;
        }

        private static string CreateRequest(string emailAddress)
        {
            XNamespace ns = RequestNamespace;
            return new XElement(ns + "Autodiscover",
                new XElement(ns + "Request",
                    new XElement(ns + "EMailAddress", emailAddress),
                    new XElement(ns + "AcceptableResponseSchema", ResponseNamespace))).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// A domain is sent in front of the user name, e.g. "CONTOSO\user".
        /// </summary>
        private static string GetBasicAuthorization(HttpCredential credential)
        {
            var userName = string.IsNullOrEmpty(credential.Domain) ? credential.UserName : credential.Domain + "\\" + credential.UserName;
            return "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(userName + ":" + credential.Password));
        }
    }
}
