/*
 * Describes one entry of a zone map: a numeric id, a Windows zone id, a description, a list of
 * Olson ids, and an optional `TimeZoneInfo`. `Load` builds one entry for each `Map` element in an
 * embedded XML resource. It fills every field except `SystemTimeZoneInfo`, which it leaves unset.
 * `DefaultOlsonId` asks the platform dependency service for the device's Olson id each time it is
 * read.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Reflection;
using System.IO;

using XCalendarApp.Common.DependencyServices;
using System.Linq;


namespace XCalendarApp.Common.Timezones
{
    public class XTimeZone
    {
        public const short
        UnknownID = -1;

        public short DallaLinId { get; set; }

        public string WindowsTimeZoneId { get; set; }

        public string Description { get; set; }

        public System.TimeZoneInfo SystemTimeZoneInfo { get; set; }


        public string[] OlsonTimeZones { get; set; }
        public string DefaultOlsonId
        {
            get
            {
                // Prefers the device's own Olson id when this zone lists it, and otherwise takes
                // the first listed id. An empty list makes `First` throw.
                string localOlsonId = XDependencyService.Get<IXTimeZoneHelper>().GetLocalOlsonId();
                string defaultOlsonId;
                if (OlsonTimeZones.Contains(localOlsonId))
                {
                    defaultOlsonId = localOlsonId;
                }
                else
                {
                    defaultOlsonId = OlsonTimeZones.First();
                }
                return defaultOlsonId;
            }
        }

        /// <summary>
        /// Loads the timezones info from the exclusively modified timezone-mapping file
        /// </summary>
        /// <returns></returns>
		public static List<XTimeZone> Load()
		{
            string resourceID = "XCalendarApp.Common.Timezones.MapTimezones.xml";
            XDocument doc;
            // A missing resource gives a null stream, and `XDocument.Load` then throws. A `Map`
            // element without one of the four attributes throws on `.Value`, and an OID outside
            // the short range makes `Int16.Parse` throw.
            using (Stream pStream = typeof(XTimeZone).GetTypeInfo().Assembly.GetManifestResourceStream(resourceID))
                doc = XDocument.Load(pStream);

            var timeZones = new List<XTimeZone>();
            foreach (var pElement in doc.Descendants("Map"))
            {
                // Olson ids are separated by single spaces, so "A B" gives two entries.
                var pTimeZone = new XTimeZone 
                {
                    DallaLinId = Int16.Parse(pElement.Attribute("OID").Value),
                    WindowsTimeZoneId = pElement.Attribute("WID").Value,
                    Description = pElement.Attribute("Desc").Value,
                    OlsonTimeZones = pElement.Attribute("Olson").Value.Split(' '),
                };
                timeZones.Add(pTimeZone);
            }            
			return timeZones;
		}



    }
}
