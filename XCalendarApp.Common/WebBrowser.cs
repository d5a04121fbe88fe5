/*
 * Declares a public class with no members, state or behavior.
 */
namespace XCalendarApp.Common
{
    public class WebBrowser
    {
    }
}
