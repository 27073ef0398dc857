/*
 * Service methods each carry one filter attribute and are reached through Guarded.rest or the
 * guarded/{method} route. SignIn sets the forms authentication cookie that the Authorize-guarded
 * calls read. The rest exercise SSL, request validation and HTTP verb rules. TraceFilter logs each
 * stage into its own list and swaps the method's result for that log, and Traced applies it beside
 * built-in filters at class and method level.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using Web.Enhancements.Rest;
using Web.Enhancements.Rest.Filters;

namespace Example.Services
{
    /// <summary>
    /// Shows the built-in filters; each method is reached through Guarded.rest and through the
    /// route guarded/{method}.
    /// </summary>
    [RegisterRoute(Route = "guarded/{method}")]
    public class Guarded : IWebRestService
    {
        [WebRestMethod]
        public string SignIn(string user)
        {
            // False makes a session cookie that is not kept once the browser closes.
            FormsAuthentication.SetAuthCookie(user, false);
            return "Signed in " + user;
        }

        [WebRestMethod]
        [Authorize]
        public string Members()
        {
            // Reads the name from the cookie set by SignIn, so SignIn with user Ann leads to
            // "Members: Ann".
            return "Members: " + HttpContext.Current.User.Identity.Name;
        }

        [WebRestMethod]
        [Authorize(Users = "Ann, Bob")]
        public string Staff()
        {
            return "Staff: " + HttpContext.Current.User.Identity.Name;
        }

        [WebRestMethod]
        [Authorize(Roles = "admin")]
        public string Admins()
        {
            return "Admins: " + HttpContext.Current.User.Identity.Name;
        }

        [WebRestMethod]
        [Authorize(false)]
        public string Anyone()
        {
            return "Anyone";
        }

        [WebRestMethod]
        [RequiresSslFilter]
        public string Secure()
        {
            return "Secure";
        }

        [WebRestMethod]
        [RequiresSslFilter(false)]
        public string Plain()
        {
            return "Plain";
        }

        [WebRestMethod]
        [ValidateRequest]
        public string Echo(string text)
        {
            // Echo and RawEcho differ only in the ValidateRequest setting. Both HTML-encode their
            // answer, so "<b>" comes back as "&lt;b&gt;".
            return HttpUtility.HtmlEncode(text);
        }

        [WebRestMethod]
        [ValidateRequest(false)]
        public string RawEcho(string text)
        {
            return HttpUtility.HtmlEncode(text);
        }

        [WebRestMethod]
        [WebMethodFilter(HttpMethodRequirement.GetOnly)]
        public string GetOnly()
        {
            return "GetOnly";
        }

        [WebRestMethod]
        [WebMethodFilter(HttpMethodRequirement.PostOnly)]
        public string PostOnly()
        {
            return "PostOnly";
        }

        /// <summary>
        /// With no argument the filter keeps its GetOrPost default, so GET and POST pass and other
        /// verbs get 405.
        /// </summary>
        [WebRestMethod]
        [WebMethodFilter]
        public string GetOrPost()
        {
            return "GetOrPost";
        }

        [WebRestMethod]
        [WebMethodFilter(HttpMethodRequirement.PutOnly)]
        public string PutOnly()
        {
            return "PutOnly";
        }

        [WebRestMethod]
        [WebMethodFilter(HttpMethodRequirement.DeleteOnly)]
        public string DeleteOnly()
        {
            return "DeleteOnly";
        }
    }

    /// <summary>
    /// A filter of the site's own: it notes each stage it runs in and the order of the call's
    /// filters, and replaces the method's result with that record.
    /// </summary>
    public class TraceFilter : IWebRestFilter
    {
        /// <summary>
        /// Stages are appended in call order and never cleared, so the log lasts as long as this
        /// filter instance.
        /// </summary>
        private readonly List<string> stages = new List<string>();

        public void BeforeHandlerCreated(HttpContext httpContext, IWebRestServiceContext serviceContext)
        {
            stages.Add("BeforeHandlerCreated");
        }

        public void BeforeMethodCall(HttpContext httpContext, IWebRestServiceContext serviceContext)
        {
            // Names the call's filters in the order serviceContext.Filters holds them, which is
            // the order they run in.
            stages.Add("BeforeMethodCall(" + string.Join(",", serviceContext.Filters.Select(f => f.GetType().Name)) + ")");
        }

        public void AfterMethodCall(HttpContext context, ref object returnValue)
        {
            // The incoming result is logged before it is replaced, so Run's answer ends with
            // "AfterMethodCall(result)". Filters after this one receive the joined log instead of
            // the method's value.
            stages.Add("AfterMethodCall(" + returnValue + ")");
            returnValue = string.Join(" > ", stages);
        }
    }

    /// <summary>
    /// Class filters come before method filters, each group ordered by Priority.
    /// </summary>
    [RegisterRoute(Route = "traced/{method}")]
    [WebRestFilter(FilterType = typeof(TraceFilter), Priority = 2)]
    [Authorize(false, Priority = 1)]
    public class Traced : IWebRestService
    {
        /// <summary>
        /// Per the class note, TraceFilter's list names the two class filters ahead of these two,
        /// although these carry priorities 0 and 9.
        /// </summary>
        [WebRestMethod]
        [ValidateRequest(false, Priority = 9)]
        [RequiresSslFilter(false, Priority = 0)]
        public string Run()
        {
            return "result";
        }
    }
}
