namespace XCalendarApp.ExchangeProvider.Autodiscovery
{
    /// <summary>
    /// What autodiscover found out about a mailbox: the url of its Exchange Web Services.
    /// </summary>
    public class EwsInfo
    {
        public string Url { get; set; }
    }
}
