/*
 * Holds a language identifier and the DateTime from which licensing starts for it.
 */
namespace BraneLin.Licenses.Config
{
    using System;

    public class LanguageConfig
    {
        public string Language { get; set; }

        //Example: 2021-09-26T15:51:13=Date format: yyyy-MM-ddTHH:mm:ss
        public DateTime LicensingFrom { get; set; }
    }
}
