/*
 * Declares looking up a localized string by its identifier.
 */
namespace BraneLin.Apps.Common.Localization;

public interface ILocalization
{
    string GetString(string identifier);
}
