namespace XCalendarApp.ExchangeProvider.EWS
{
    /// <summary>
    /// XML namespaces of the Exchange Web Services schema: "t:" for the types schema and "m:" for
    /// the messages schema.
    /// </summary>
    internal static class EwsNamespaces
    {
        public const string Types = "http://schemas.microsoft.com/exchange/services/2006/types";
        public const string Messages = "http://schemas.microsoft.com/exchange/services/2006/messages";
    }
}
