/*
 * When RequiresValidation is set, this filter turns on ASP.NET request input validation just
 * before the service method runs. Its handler-creation and after-call hooks do nothing.
 */
using System.Web;

namespace Web.Enhancements.Rest.Filters
{
    public class ValidateRequestFilter : IWebRestFilter
    {
        #region IWebRestFilter Members

        public bool RequiresValidation { get; set; }

        public void BeforeHandlerCreated(HttpContext httpContext, IWebRestServiceContext serviceContext)
        {
            
        }

        public void BeforeMethodCall(HttpContext httpContext, IWebRestServiceContext serviceContext)
        {
            // ValidateInput does not check at once; it flags the form, query string and cookies so
            // that a later read of them throws on dangerous input.
            if(RequiresValidation)
                httpContext.Request.ValidateInput();
        }

        public void AfterMethodCall(HttpContext context, ref object returnValue)
        {
        }

        #endregion


        public ValidateRequestFilter()
            : base()
        {
        }
    }
}
