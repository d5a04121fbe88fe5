/*
 * Declares an exception type whose only constructor passes a message to the base Exception.
 */
using System;

namespace CardDav.vCard
{
    public class CardDavVCardException : Exception
    {
        public CardDavVCardException(string message) : base(message) { }
    }
}
