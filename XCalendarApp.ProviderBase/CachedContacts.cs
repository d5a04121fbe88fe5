/*
 * Holds one provider's cached contacts; the constructor starts ContactCache as an empty list so a
 * new instance has no null cache, beside an optional last event update time.
 */
namespace XCalendarApp.ProviderBase
{
    using System;
    using System.Collections.Generic;

    public abstract class CachedContacts<TCachedContact, TProviderContactItem> where TCachedContact : CachedContact<TProviderContactItem>
    {
        public CachedContacts()
        {
            this.ContactCache = new List<TCachedContact>();
        }
        
        public DateTime? LastEventUpdateTime { get; set; }
        
        public List<TCachedContact> ContactCache { get; set; }
    }
}
