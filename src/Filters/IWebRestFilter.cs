/*
 * Declares the filter hooks around a REST service call and the attribute contract that names a
 * filter type, creates an instance of it and gives it a byte priority.
 */
using System;
using System.Web;
using System.Web.Services.Protocols;
using System.Web.SessionState;

namespace Web.Enhancements.Rest.Filters
{
    public interface IWebRestFilter
    {
        void BeforeHandlerCreated(HttpContext httpContext, IWebRestServiceContext serviceContext);
        void BeforeMethodCall(HttpContext httpContext, IWebRestServiceContext serviceContext);        
        /// <summary>
        /// The return value is passed by ref, so a filter can replace the result object itself as
        /// well as change it.
        /// </summary>
        void AfterMethodCall(HttpContext context, ref object returnValue);
    }

    public interface IWebRestFilterAttribute
    {
        Type FilterType { get; }

        IWebRestFilter CreateFilter();
        byte Priority { get; }
    }

}
