/*
 * Reports whether the current request runs under a REST service context.
 */
namespace Web.Enhancements.Rest
{
    public static class HttpRequestExtension
    {
        public static bool IsRestfulService(this System.Web.HttpRequest request)
        {
            return WebRestServiceContext.Current != null;
        }
    }
}
