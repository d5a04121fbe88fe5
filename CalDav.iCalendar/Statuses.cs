namespace CalDav.iCalendar
{
    /// <summary>
    /// STATUS values of an event (TENTATIVE, CONFIRMED, CANCELLED).
    /// </summary>
    public enum Statuses
    {
        Tentative,
        Confirmed,
        Cancelled,
    }
}
