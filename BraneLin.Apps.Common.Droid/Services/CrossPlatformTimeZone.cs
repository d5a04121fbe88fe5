/*
 * Resolves a time zone id into a TimeZoneInfo through TZConvert, which accepts both Windows and
 * IANA ids.
 */
using System;
using TimeZoneConverter;

namespace BraneLin.Apps.Common.Services
{
    public class CrossPlatformTimeZone : ICrossPlatformTimeZone
    {
        public TimeZoneInfo GetTimeZone(string timeZoneId)
        {
            return TZConvert.GetTimeZoneInfo(timeZoneId);
        }
    }
}
