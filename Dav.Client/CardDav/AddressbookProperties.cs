/*
 * Plain data holder for an addressbook's HRef, Name and Priviliges list of strings.
 */
using System.Collections.Generic;


namespace Dav.Client.CardDav
{
    public class AddressbookProperties
    {
        public string HRef { get; set; }
        public string Name { get; set; }
        public List<string> Priviliges { get; set; }
    }
}
