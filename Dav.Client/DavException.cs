/*
 * An exception carrying a string of related object data next to the message, printed after the
 * base text by ToString.
 */
using System;
using System.Net.Http;
using System.Text;

namespace Dav.Client
{
    public class DavException : Exception
    {
        public string ObjectData { get; private set; }
        public DavException(string message, string data, Exception innerException = null)
            : base(message, innerException)
        {
            ObjectData = data;
            // The same string also goes into Exception.Data under the key ObjectData, so handlers
            // that read only Data still see it.
            Data.Add("ObjectData", data);
        }

        public override string ToString()
        {
            var resultBuilder = new StringBuilder();

            resultBuilder.AppendLine(base.ToString());

            if (ObjectData != null)
            {
                resultBuilder.Append("ObjectData: ");
                resultBuilder.AppendLine(ObjectData);
            }

            return resultBuilder.ToString();
        }
    }
}
