/*
 * Holds a single settable flag saying whether an account supports birthdays from contacts.
 */
using XCalendarApp.Model.Data;

namespace XCalendarApp.ProviderBase
{
    public class AccountSupportsFeatures : IAccountSupportsFeatures
    { 

        public bool BirthdaysFromContacts { get; set; }
     
    }
}
