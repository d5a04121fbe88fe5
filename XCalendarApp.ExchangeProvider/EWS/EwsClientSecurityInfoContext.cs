namespace XCalendarApp.ExchangeProvider.EWS
{
    /// <summary>
    /// The server url and credentials the EwsClient of a scope uses; set on the scope before the
    /// client is resolved.
    /// </summary>
    public class EwsClientSecurityInfoContext
    {
        public string Url { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Domain { get; set; }
    }
}
