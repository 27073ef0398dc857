namespace Web.Enhancements.Rest
{
    using System;
    using System.Collections.Specialized;
    using System.Diagnostics;
    using System.Text;
    using System.Threading;
    using System.Web;
    using System.Web.Routing;
    using System.Web.SessionState;
    using Web.Enhancements.Rest.Filters;

    /// <summary>
    /// A RouteHandler implementation specialized for REST services and handlers that
    /// are registered with methods to handle HTTP verbs and URL template parameters.
    /// This class should work on any environment not just in the IIS production server,
    /// and during debugging as well.
    /// </summary>
    [Serializable]
    public class WebRestRouteHandler : CallingTargetFactory, IRouteHandler
    {
        /// <summary>
        /// Instantiates a HTTP handler using the service requested on the passed context
        /// and the appropriate class or method that fulfils the request.
        /// </summary>
        /// <param name="requestContext">Contains the context and route data required to fulfill the request</param>
        /// <returns>An HTTP Handler created from requested service</returns>
        /// <exception cref="System.ArgumentNullException">If null is passed in the requestContext parameter</exception>
        /// <remarks>
        /// <para>
        /// This is fundamentally a Controller factory and execution mechanism for callable .NET instances.  
        /// The MVC3 pattern is being supported by the processing of incoming Uri from the routing engine and by 
        /// filling the WebRestServiceContext and the MethodInfoCacheItem with parameter extraction and binding, 
        /// execution workflow (interception), as well as caching information.
        /// </para>
        /// </remarks>
        public virtual IHttpHandler GetHttpHandler(RequestContext requestContext)
        {
            // Validated outside the try block so the ArgumentNullException reaches the caller
            // without trace logging.
            if (requestContext == null)
            {
                throw new ArgumentNullException("requestContext");
            }

            try
            {
                Trace.WriteLine(String.Format("WebRest route handler started at {0} for {1}.",
                    DateTime.Now.ToString(), requestContext.HttpContext.Request.RawUrl));
                string virtualPath = GetSubstitutedVirtualPath(requestContext);
                // virtualPath is a .rest resource
                string appRelativeCurrentExecutionFilePath = "";
                string queryString = "";
                // Splits the substituted path at the first '?', for example
                // "~/A/B/Svc.rest?Get&id=1" gives path "~/A/B/Svc.rest" and query "Get&id=1".
                int endOfPath = virtualPath.IndexOf('?');
                if (endOfPath != -1)
                {
                    appRelativeCurrentExecutionFilePath = virtualPath.Substring(0, endOfPath);
                    queryString = virtualPath.Substring(endOfPath + 1);
                }
                else
                {
                    appRelativeCurrentExecutionFilePath = virtualPath;
                }

                // Binding of the route here, probably can make this work with .NET Reflection at context registration
                // time, then provide a binding list whereby this construction process binds the route to a target,
                // and pass the remaining information in the QueryString, or Uri to the appropriate element/method.
                object invocationTarget = CreateInvocationContext(
                                            // This parameter can be replaced with the Path, leaving query string behind
                                            appRelativeCurrentExecutionFilePath,
                                            // Pass in the query string in the form of the target method (with (a little) interception and appropriate filter execution
                                            queryString, requestContext.HttpContext.Request.HttpMethod);
                // Items.Add throws if the key already exists, so this handler must run only once
                // per request.
                requestContext.HttpContext.Items.Add("WebRestHanlerInvocationTarget", invocationTarget);
                // Filters run after the target is built but before the handler exists, so a filter
                // can still change the context, including SessionMode, that picks the handler
                // below.
                foreach (IWebRestFilter filter in WebRestServiceContext.Current.Filters)
                {
                    Trace.WriteLine(String.Format("Calling {0} REST filter before the service handler created.", filter.GetType().FullName));
                    filter.BeforeHandlerCreated(requestContext.HttpContext.ApplicationInstance.Context, WebRestServiceContext.Current);
                }

                // Create a REST (Representational State Transfer) Handler instance bound to the REST middleware layer
                switch (WebRestServiceContext.Current.SessionMode)
                {
                    // Each handler type declares a different session-state interface, which is how
                    // the session behaviour taken from the method reaches ASP.NET.
                    case SessionStateBehavior.Required:
                        return new WebRestSessionEnabledHandler();
                    case SessionStateBehavior.ReadOnly:
                        return new WebRestSessionReadOnlyHandler();
                    default:
                        return new WebRestHandler();
                }
            }
            catch (ThreadAbortException)
            {
                // Rethrow ThreadAbortException, which happens during development cycle when code is replaced.
                throw;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(String.Format("WebRest handler factory thrown an exception. Error: {0}", ex.ToString()));
                // Let True exceptions, including un-intercepted (inappropriate route) exceptions through as to create an
                // appropriate informative error.  Can be a good time to use server transfer to a Uri to display status information
                // such as 404-Resource not found error page, or a status code page where the plugin component can fill in the
                // context details.
                throw;
            }
        }

        private string GetSubstitutedVirtualPath(RequestContext requestContext)
        {
            if (requestContext == null)
            {
                throw new ArgumentNullException("requestContext");
            }

            // QueryString should alway exists
            // Get the entire request Uri
            string virtualPath = requestContext.HttpContext.Request.RawUrl;

            // Drops the leading slash so the raw URL can be used as a Route URL pattern, which
            // must not start with "/".
            if (virtualPath.StartsWith("/"))
            {
                virtualPath = virtualPath.Remove(0, 1);
            }

            // Strip-off everything before and including the question mark (?) if found 
            int queryStringStarting = virtualPath.IndexOf("?");
            // A '?' at index 0 is not stripped, since only positions greater than zero are treated
            // as a query start.
            if (queryStringStarting > 0)
            {
                virtualPath = virtualPath.Substring(0, queryStringStarting);
            }

            // Process the route table to detect and validate the physical file.
            Route route = new Route(virtualPath, this);
            // Get the Physical file path using .NET Routing capabilities in an isolated route
            VirtualPathData path = route.GetVirtualPath(requestContext, requestContext.RouteData.Values);
            // We are at the end of route searching, we can proceed to handle request after route validation
            if (path == null)
            {
                // A path that is not supported was requested, return the original URL
                return requestContext.HttpContext.Request.RawUrl;
            }
            // Build a .rest Virtual path from namespaces, class, method and other path information
            StringBuilder newVirtualPath = new StringBuilder("~/");
            string newQueryString = "";
            int endOfPath = path.VirtualPath.IndexOf('?');
            if (endOfPath != -1)
            {
                newQueryString = path.VirtualPath.Substring(endOfPath + 1);
                NameValueCollection queryStringParams = ParseQueryString(newQueryString);

                // Preset values in class and method tokens
                // Extract passed in parameters (one and up to fifty line up in ascending order of ns0 .. ns49) for namespace forming
                // Namespaces come in the middle of the Uri following the controller name.
                // Lets hope that most scenarios will come within the  namespace boundary of 50 tokens
                string tokenNamespace = "namespace";
                // A single "namespace" value, for example "A.B", becomes "A/B/" and takes
                // precedence over the ns0..ns49 tokens.
                if (!string.IsNullOrWhiteSpace(queryStringParams[tokenNamespace]))
                {
                    newVirtualPath.AppendFormat("{0}/", queryStringParams[tokenNamespace].Replace(".", "/"));
                }
                else
                {
                    // ns tokens must be numbered without gaps from ns0; the first empty one ends
                    // the scan, and at most 50 are used.
                    for (int i = 0; i < 50; ++i)
                    {
                        tokenNamespace = "ns" + i.ToString();
                        if (string.IsNullOrWhiteSpace(queryStringParams[tokenNamespace]))
                        {
                            break;
                        }
                        newVirtualPath.AppendFormat("{0}/", queryStringParams[tokenNamespace]);
                        queryStringParams.Remove(tokenNamespace);
                    }
                }

                // Extract passed in parameters for controller (class) from route data when needed - Otherwise default is used
                if (!string.IsNullOrWhiteSpace(queryStringParams["class"]))
                {
                    // The '?' is added only when a class token exists; without it the remaining
                    // query string is appended directly after the namespace path.
                    newVirtualPath.AppendFormat("{0}.rest?", queryStringParams["class"]);
                    queryStringParams.Remove("class");
                }

                // Remaining query string is appended to the Uri to provide any method, and query string parameters
                endOfPath = newQueryString.IndexOf("class=", StringComparison.OrdinalIgnoreCase);
                if (endOfPath != -1)
                {
                    endOfPath = newQueryString.IndexOf("&", endOfPath + 6);
                    if (endOfPath != -1)
                    {
                        newQueryString = newQueryString.Substring(endOfPath + 1);
                    }
                    else
                    {
                        // The class token is the last one, so no method follows it: the method leads the
                        // query, and the other values come from the route values stashed below.
                        newQueryString = "method=" + HttpUtility.UrlEncode(queryStringParams["method"]);
                    }
                }
                newVirtualPath.Append(newQueryString);

                // Stash away the constructed route, if needed, since we don't use Session for anything REST or Lightweight
                requestContext.HttpContext.Items.Add("WebRestRoutedQueryStringParams", queryStringParams);
            }
            return newVirtualPath.ToString();
        }

        /// <summary>
        /// Keys are case-insensitive; a part without '=' is added under a null name, and only the
        /// first '=' in a part splits name from value. Names and values are URL-decoded.
        /// </summary>
        private NameValueCollection ParseQueryString(string queryString)
        {
            NameValueCollection result = new NameValueCollection(StringComparer.OrdinalIgnoreCase);

            int length = queryString != null ? queryString.Length : 0;
            for (int i = 0; i < length; ++i)
            {
                int startOfName = i;
                int endOfName = -1;

                for (; i < length; ++i)
                {
                    char c = queryString[i];
                    if (c == '=')
                    {
                        if (endOfName < 0)
                        {
                            endOfName = i;
                        }
                    }
                    else if (c == '&')
                    {
                        break;
                    }
                }

                string name = null;
                string val = null;

                if (endOfName >= 0)
                {
                    name = queryString.Substring(startOfName, endOfName - startOfName);
                    // Value runs from after the first '=' to the '&' or end, for example "a=b=c"
                    // gives name "a" and value "b=c".
                    val = queryString.Substring(endOfName + 1, (i - endOfName) - 1);
                }
                else
                {
                    val = queryString.Substring(startOfName, i - startOfName);
                }

                result.Add(HttpUtility.UrlDecode(name), HttpUtility.UrlDecode(val));

                // A trailing '&' adds one more empty, nameless entry because the loop ends before
                // another part would be read.
                if ((i == length - 1) && (queryString[i] == '&'))
                {
                    result.Add(null, string.Empty);
                }
            }
            return result;
        }
    }
}
