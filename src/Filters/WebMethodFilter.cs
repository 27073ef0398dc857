/*
 * Compares the request verb with the required one when the handler is about to be created. A
 * refused verb gets an HttpException carrying 405 and a message picked by that verb; the later two
 * stages do nothing.
 */
using System.Net;
using System.Web;

namespace Web.Enhancements.Rest.Filters
{
    /// <summary>
    /// Refuses, with 405, a request whose HTTP verb the HttpMethod requirement does not allow.
    /// </summary>
    public class WebMethodFilter : IWebRestFilter
    {
        public HttpMethodRequirement HttpMethod { get; set; }

        public WebMethodFilter()
        {
            HttpMethod = HttpMethodRequirement.GetOrPost;
        }

        public void BeforeHandlerCreated(HttpContext httpContext, IWebRestServiceContext serviceContext)
        {
            // Upper-casing lets "get" or "Post" match the constants.
            string verb = httpContext.Request.HttpMethod.ToUpperInvariant();
            bool allowed;
            switch (HttpMethod)
            {
                case HttpMethodRequirement.GetOnly:
                    allowed = verb == "GET";
                    break;
                case HttpMethodRequirement.PostOnly:
                    allowed = verb == "POST";
                    break;
                case HttpMethodRequirement.DeleteOnly:
                    allowed = verb == "DELETE";
                    break;
                case HttpMethodRequirement.PutOnly:
                    allowed = verb == "PUT";
                    break;
                default:
                    // GetOrPost, and any requirement value not listed above, allows GET and POST
                    // only, so a PUT fails.
                    allowed = verb == "GET" || verb == "POST";
                    break;
            }

            if (!allowed)
                throw new HttpException((int)HttpStatusCode.MethodNotAllowed, NotAllowedMessage(verb));
        }

        /// <summary>
        /// The message names the refused verb, not the required one. A PUT to a GetOnly method gets
        /// the PUT message, and verbs such as HEAD get the generic one.
        /// </summary>
        private static string NotAllowedMessage(string verb)
        {
            switch (verb)
            {
                case "GET":
                    return ErrorMessages.HttpGetMethodNotAllowed;
                case "POST":
                    return ErrorMessages.HttpPostMethodNotAllowed;
                case "PUT":
                    return ErrorMessages.HttpPutMethodNotAllowed;
                case "DELETE":
                    return ErrorMessages.HttpDeleteMethodNotAllowed;
                default:
                    return ErrorMessages.HttpMethodNotAllowed;
            }
        }

        public void BeforeMethodCall(HttpContext httpContext, IWebRestServiceContext serviceContext)
        {
        }

        public void AfterMethodCall(HttpContext context, ref object returnValue)
        {
        }
    }
}
