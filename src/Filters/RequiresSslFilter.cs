/*
 * Checks the connection in BeforeHandlerCreated, the earliest stage, and leaves the other two
 * stages empty. The constructor sets RequiresSsl to true, so the bare attribute refuses a plain
 * request with WebRestSecurityException.
 */
using System.Web;

namespace Web.Enhancements.Rest.Filters
{
    /// <summary>
    /// Refuses a request that is not on a secure connection while RequiresSsl is true.
    /// </summary>
    public class RequiresSslFilter : IWebRestFilter
    {
        public bool RequiresSsl { get; set; }

        public RequiresSslFilter()
        {
            RequiresSsl = true;
        }

        public void BeforeHandlerCreated(HttpContext httpContext, IWebRestServiceContext serviceContext)
        {
            if (RequiresSsl && !httpContext.Request.IsSecureConnection)
                throw new WebRestSecurityException(ErrorMessages.NonSecureNotAllowed);
        }

        public void BeforeMethodCall(HttpContext httpContext, IWebRestServiceContext serviceContext)
        {
        }

        public void AfterMethodCall(HttpContext context, ref object returnValue)
        {
        }
    }
}
