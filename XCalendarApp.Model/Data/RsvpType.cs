/*
 * Invitation response states; None, which birthdays report, is separate from NotReplied.
 */
namespace XCalendarApp.Model.Data
{
    public enum RsvpType
    {
        None,
        NotReplied,
        Tentative,
        Accept,
        Decline
    }
}
