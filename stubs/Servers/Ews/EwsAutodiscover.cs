// Stands in for the Exchange Autodiscover service (POX, the Outlook schema) of the test domain, as
// XCalendarApp.ExchangeProvider Autodiscover asks it: POST https://exchange.test/autodiscover/autodiscover.xml (or
// https://autodiscover.exchange.test/...) with Basic credentials and the mailbox's address in
// EMailAddress answers the user and the EWS url (EwsUrl of the EXCH and EXPR protocols); an address
// without a mailbox here gets Autodiscover's error answer, wrong credentials a 401.
using System.Xml;
using System.Xml.Linq;

namespace Stubs.Servers;

public static class EwsAutodiscover
{
    private static readonly XNamespace Response = "http://schemas.microsoft.com/exchange/autodiscover/responseschema/2006";
    private const string OutlookSchema = "http://schemas.microsoft.com/exchange/autodiscover/outlook/responseschema/2006a";

    public static void Map(WebApplication app)
    {
        app.MapPost("/autodiscover/autodiscover.xml", async (HttpContext context) =>
        {
            if (Ews.Caller(context.Request) == null)
            {
                return Ews.Unauthorized(context);
            }
            XElement request;
            try
            {
                using var reader = new StreamReader(context.Request.Body);
                request = EwsMailbox.Child(XDocument.Parse(await reader.ReadToEndAsync()).Root, "Request");
            }
            catch (XmlException)
            {
                request = null;
            }
            var email = EwsMailbox.Value(request, "EMailAddress");
            if (request == null || EwsMailbox.Value(request, "AcceptableResponseSchema") != OutlookSchema)
            {
                return Error("600", "Invalid Request");
            }
            var user = EwsMailbox.Find(email);
            if (user == null)
            {
                return Error("500", "The e-mail address cannot be found.");
            }
            XNamespace outlook = OutlookSchema;
            var ewsUrl = "https://" + Ews.Host + "/EWS/Exchange.asmx";
            // This stub answers with only the user and the EXCH and EXPR protocols, each giving
            // just the server, ASUrl and EwsUrl, unlike Exchange, whose Autodiscover answer also
            // carries further settings for each protocol.
            return Ews.Xml(new XElement(Response + "Autodiscover",
                new XElement(outlook + "Response",
                    new XElement(outlook + "User",
                        new XElement(outlook + "DisplayName", user.Name),
                        new XElement(outlook + "EMailAddress", user.Email)),
                    new XElement(outlook + "Account",
                        new XElement(outlook + "AccountType", "email"),
                        new XElement(outlook + "Action", "settings"),
                        new[] { "EXCH", "EXPR" }.Select(type => new XElement(outlook + "Protocol",
                            new XElement(outlook + "Type", type),
                            new XElement(outlook + "Server", Ews.Host),
                            new XElement(outlook + "ASUrl", ewsUrl),
                            new XElement(outlook + "EwsUrl", ewsUrl)))))));
        }).RequireHost(Ews.Host, "autodiscover." + Ews.Host);
    }

    private static IResult Error(string code, string message) =>
        Ews.Xml(new XElement(Response + "Autodiscover",
            new XElement(Response + "Response",
                new XElement(Response + "Error",
                    new XAttribute("Time", DateTime.UtcNow.ToString("HH:mm:ss.fffffff")), new XAttribute("Id", Environment.ProcessId),
                    new XElement(Response + "ErrorCode", code),
                    new XElement(Response + "Message", message),
                    new XElement(Response + "DebugData")))));
}
