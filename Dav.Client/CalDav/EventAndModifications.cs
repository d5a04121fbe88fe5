/*
 * Pairs a recurring event's master with the overrides sharing its UID; Modifications starts as an
 * empty list.
 */
using CalDav.iCalendar;
using System.Collections.Generic;

namespace Dav.Client.CalDav
{
    public class EventAndModifications
    {
        public global::CalDav.iCalendar.Event Master { get; set; }
        public List<global::CalDav.iCalendar.Event> Modifications { get; set; } = new List<global::CalDav.iCalendar.Event>();
    }
}
