/*
 * HTTP verbs numbered explicitly from Get 0 to Patch 4.
 */
namespace XCalendarApp.Common.Net
{
  public enum HttpMethod
  {
    Get = 0,
    Put = 1,
    Post = 2,
    Delete = 3,
    Patch = 4
  }
}
