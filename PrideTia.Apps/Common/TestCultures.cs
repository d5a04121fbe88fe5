/*
 * Checks number text in every culture the runtime knows and returns a report with one line per
 * failed check, or an empty string when all pass.
 */
using System.Globalization;
using System.Text;

namespace PrideTia.Apps.Common;

public class TestCultures
{
    public static string TestAllCultures()
    {
        StringBuilder builder = new StringBuilder();

        CultureInfo? culture;

        foreach (CultureInfo info in CultureInfo.GetCultures(CultureTypes.AllCultures))
        {
            culture = info;

            // Flags cultures that do not write -2 as plain "-2", such as ones with another minus
            // sign or other digits.
            if ((-2).ToString(culture) != "-2")
            {
                builder.AppendLine($"-2 Problem in culture {culture.TwoLetterISOLanguageName} - {culture.Name}");
            }
        }

        // -2
        foreach (CultureInfo info in CultureInfo.GetCultures(CultureTypes.AllCultures))
        {
            int int32 = -2;
            string stringInt32 = int32.ToString(info);

            try
            {
                // Parses with the current culture, not info, so this tests reading each culture's
                // text back under the current one; a wrong value and an exception add the same
                // line.
                var parsedInt32 = Int32.Parse(stringInt32);

                if (int32 != parsedInt32)
                {
                    builder.AppendLine($"Integer Problem in culture {info.TwoLetterISOLanguageName} - {info.Name}");
                }
            }
            catch (Exception e)
            {
                builder.AppendLine($"Integer Problem in culture {info.TwoLetterISOLanguageName} - {info.Name}");
            }
        }

        // -2124.343
        foreach (CultureInfo info in CultureInfo.GetCultures(CultureTypes.AllCultures))
        {
            decimal mydouble = -2124.343M;
            string mydoubleString = mydouble.ToString(info);

            try
            {
                // With a dot-decimal current culture, a culture writing "-2124,343" parses with
                // the comma as a group separator to -2124343, so it is reported.
                var myparseddouble = decimal.Parse(mydoubleString);

                if (mydouble != myparseddouble)
                {
                    builder.AppendLine($"Decimal Problem in culture {info.TwoLetterISOLanguageName} - {info.Name}");
                }
            }
            catch (Exception e)
            {
                builder.AppendLine($"Decimal Problem in culture {info.TwoLetterISOLanguageName} - {info.Name}");
            }
        }
        
        return builder.ToString();
    }
}
