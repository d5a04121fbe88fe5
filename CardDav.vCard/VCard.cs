using System;
using System.Collections.Generic;
using System.Linq;
using FolkerKinzel.VCards;

namespace CardDav.vCard
{
    /// <summary>
    /// The parts of a vCard the app reads. HRef is not part of the vCard data: it is the address of
    /// the card on the server, set by the code that loads it.
    /// </summary>
    public class VCard
    {
        public string HRef { get; set; }
        /// <summary>
        /// FN, or the given and family names from N when the card has no FN (vCard 2.1).
        /// </summary>
        public string Name { get; set; }
        public List<string> EMails { get; set; } = new List<string>();
        /// <summary>
        /// BDAY as a date. A birthday without a year comes with a year before 1900: the year 4 for
        /// "--MMDD", or the year the writer put in place of it, such as Apple's 1604.
        /// </summary>
        public DateTime? BirthDay { get; set; }

        /// <summary>
        /// Reads every vCard of the text (versions 2.1, 3.0 and 4.0). Throws CardDavVCardException
        /// when the text holds no vCard.
        /// </summary>
        public static List<VCard> Parse(string data)
        {
            var cards = Vcf.Parse(data);
            if (cards.Count == 0)
            {
                throw new CardDavVCardException("No vCard found in data");
            }

            return cards.Select(FromVCard).ToList();
        }

        private static VCard FromVCard(FolkerKinzel.VCards.VCard card)
        {
            var result = new VCard();

            result.Name = card.DisplayNames?.FirstOrDefault(p => p != null && !p.IsEmpty)?.Value;
            if (result.Name == null)
            {
                var name = card.NameViews?.FirstOrDefault(p => p != null && !p.IsEmpty)?.Value;
                if (name != null)
                {
                    result.Name = string.Join(" ", name.Given.Concat(name.Surnames).Where(n => !string.IsNullOrEmpty(n)));
                }
            }

            if (card.EMails != null)
            {
                result.EMails = card.EMails.Where(p => p != null && !p.IsEmpty).Select(p => p.Value).ToList();
            }

            // A birthday given as free text, e.g. "circa 1800", has no date and is left out.
            var birthDay = card.BirthDayViews?.FirstOrDefault(p => p != null && !p.IsEmpty)?.Value;
            if (birthDay?.DateOnly != null)
            {
                result.BirthDay = birthDay.DateOnly.Value.ToDateTime(TimeOnly.MinValue);
            }
            else if (birthDay?.DateTimeOffset != null)
            {
                result.BirthDay = birthDay.DateTimeOffset.Value.Date;
            }

            return result;
        }
    }
}
