/*
 * Reports account features; its one flag says whether birthdays come from contacts.
 */
namespace XCalendarApp.Model.Data
{
    public interface IAccountSupportsFeatures
    {
        bool BirthdaysFromContacts { get; }
    }
}
