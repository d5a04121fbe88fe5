/*
 * Cleans strings for Google Analytics 4. Event names keep only letters, digits and underscores,
 * must start with a letter, and are capped at 40 characters. Parameter values map null to an empty
 * string and otherwise pass through Left(100).
 */
using BraneLin.Apps.Common.Extensions;

namespace BraneLin.Apps.Common.Analytics.Extensions;

/// <summary>
/// Contains methods used to clean Google Analytics event and parameter names and values.
/// </summary>
/// <remarks>https://support.google.com/analytics/answer/9267744?hl=en</remarks>
public static class GA4Extensions
{
    public static string ToGa4EventName(this string value)
    {
        return ToAlphaNumericUnderscore(value, 40);
    }

    public static string ToGa4ParameterValue(this string? value)
    {
        if (value == null)
        {
            return "";
        }
        
        return value.Left(100);
    }
    
    /// <summary>
    /// Builds the result in a fixed buffer of maxLength chars and returns only the filled part. For
    /// example, "9 Lives!" with a cap of 40 gives "Lives": leading non-letters are skipped and '!'
    /// is dropped.
    /// </summary>
    private static string ToAlphaNumericUnderscore(this string input, int maxLength)
    {
        var charIdx = 0;
        var outputChars = new char[maxLength];

        for (var i = 0; i < input.Length; i++)
        {
            if (charIdx >= maxLength)
            {
                break;
            }
            
            //Validate first char
            if (charIdx == 0 && !char.IsLetter(input[i]))
            {
                continue;
            }
            
            if (char.IsLetterOrDigit(input[i]) || input[i] == '_')
            {
                outputChars[charIdx] = input[i];
                charIdx++;
            }
        }

        // Trims the unused tail so no '\0' padding reaches the string. Input with nothing valid
        // yields an empty string.
        Array.Resize(ref outputChars, charIdx);

        return new string(outputChars);
    }
}
