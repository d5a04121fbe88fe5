/*
 * Looks up localized text by identifier and fills in parameters with string.Format; a missing
 * identifier is returned in brackets, e.g. "[Title]", so the gap shows on screen.
 */
namespace BraneLin.Apps.Common.Localization
{
    internal class XLocalizer : ILocalizer
    {
        private readonly ILocalization _localization;

        public XLocalizer(ILocalization localization)
        {
            _localization = localization;
        }

        public string GetString(string identifier, params object[] parameters)
        {
            string? text = _localization.GetString(identifier);
            if (text == null)
                return $"[{identifier}]";
            return string.Format(text, parameters);
        }
    }
}
