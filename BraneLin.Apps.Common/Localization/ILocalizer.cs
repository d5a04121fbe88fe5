/*
 * Declares looking up a localized string by identifier with extra parameters.
 */
namespace BraneLin.Apps.Common.Localization;

public interface ILocalizer
{
    string GetString(string identifier, params object[] parameters);
}
