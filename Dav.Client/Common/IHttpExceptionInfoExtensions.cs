/*
 * Tests an IHttpExceptionInfo's optional status code against a number, giving false when no code
 * is set.
 */
namespace Dav.Client.Common
{
    public static class IHttpExceptionInfoExtensions
    {
        public static bool HasStatusCode(this IHttpExceptionInfo httpExceptionInfo, int statusCode)
        {
            if (httpExceptionInfo.StatusCode.HasValue)
            {
                return ((int)httpExceptionInfo.StatusCode.Value) == statusCode;
            }

            return false;
        }
    }
}
