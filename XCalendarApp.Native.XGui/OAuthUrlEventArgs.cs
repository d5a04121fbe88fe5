/*
 * Event data carrying one URL string, given at construction and read-only outside the class.
 */
using System;

namespace XCalendarApp.Native.XGui
{
    public class OAuthUrlEventArgs : EventArgs
    {
        public OAuthUrlEventArgs(string url)
        {
            Url = url;
        }

        public string Url { get; private set; }
    }
}
